/*
 * Holds a four-part version and returns it either as dotted text or as one comparable number.
 */
namespace Dorroro.Gui.Common.UpdateManagement
{
    public class UpdateVersion
    {
        public UpdateVersion(int major, int minor, int servicePack, int build)
        {
            Major = major;
            Minor = minor;
            ServicePack = servicePack;
            Build = build;
        }

        public int Major { get; }

        public int Minor { get; }

        public int ServicePack { get; }

        public int Build { get; }

        public long VersionValue => Major * 1000000 + Minor * 10000 + ServicePack * 100 + Build;

        public string GetVersionString() => $"{Major}.{Minor}.{ServicePack}.{Build}";
    }
}

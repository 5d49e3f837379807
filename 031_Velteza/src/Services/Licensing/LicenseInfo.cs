namespace Velteza.Services.Licensing
{
    /// <summary>
    /// The licence a module is shipped under, as a module's version entry carries it. Nothing in
    /// the program reads more of it than its presence.
    /// </summary>
    public class LicenseInfo
    {
    }
}

/*
 * Major and minor version bytes with change notification, built empty, from two bytes, or from a
 * QueryVersionData packet. The byte constructor assigns through the setters, so it raises
 * PropertyChanged for both before any handler could be attached.
 */
using System;
using Dorroro.Domain.Base;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.ProfiEnergy
{
    [Serializable]
    public class PeVersion : NotifyPropertyChanged, IScannerPeVersion
    {
        private byte major;
        private byte minor;
        private string stringVersion;

        public PeVersion()
        {
        }

        public PeVersion(byte versionMajor, byte versionMinor)
        {
            Major = versionMajor;
            Minor = versionMinor;
        }

        /// <summary>
        /// The version a device answered to the Query Version request.
        /// </summary>
        public PeVersion(QueryVersionData data)
            : this(data.VersionMajor, data.VersionMinor)
        {
        }

        public byte Major
        {
            get
            {
                return major;
            }

            set
            {
                major = value;
                OnPropertyChanged(nameof(Major));
            }
        }

        public byte Minor
        {
            get
            {
                return minor;
            }

            set
            {
                minor = value;
                OnPropertyChanged(nameof(Minor));
            }
        }

        /// <summary>
        /// Independent of Major and Minor: nothing here keeps it in step with them, and ToString
        /// ignores it.
        /// </summary>
        public string StringVersion
        {
            get
            {
                return stringVersion;
            }

            set
            {
                stringVersion = value;
                OnPropertyChanged("StringVersion");
            }
        }

        /// <summary>
        /// Major 2 and Minor 10 give "2.10", with each byte in plain decimal.
        /// </summary>
        public override string ToString()
        {
            return $"{Major}.{Minor}";
        }
    }
}

namespace Dorroro.Domain
{
    using System;

    using Dorroro.Domain.Base;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The frame counters of a port, as the PDev port statistic record gives them.
    /// </summary>
    [Serializable]
    public class PortStatistic : NotifyPropertyChanged, IScannerPortStatistic
    {
        public uint InFrames { get; set; }

        public uint InErrorFrames { get; set; }

        public uint InRejectedFrames { get; set; }

        public uint OutFrames { get; set; }

        public uint OutErrorFrames { get; set; }

        public uint OutRejectedFrames { get; set; }
    }
}

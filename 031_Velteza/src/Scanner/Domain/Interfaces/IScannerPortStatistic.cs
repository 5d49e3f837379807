namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The frame counters of a port.
    /// </summary>
    public interface IScannerPortStatistic
    {
        uint InFrames { get; set; }

        uint InErrorFrames { get; set; }

        uint InRejectedFrames { get; set; }

        uint OutFrames { get; set; }

        uint OutErrorFrames { get; set; }

        uint OutRejectedFrames { get; set; }
    }
}

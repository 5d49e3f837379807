namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A submodule of a scanned module.
    /// </summary>
    public interface IScannerSubmodule
    {
        string Name { get; set; }

        ushort SubslotNumber { get; set; }

        uint SubmoduleIdentNumber { get; set; }
    }
}

namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The I&amp;M 5 data of a device.
    /// </summary>
    [Serializable]
    public class Im5Data : IScannerIm5Data
    {

    }
}

namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The I&amp;M 5 information of a device.
    /// </summary>
    [Serializable]
    public class Im5Info : IScannerIm5Info
    {

    }
}

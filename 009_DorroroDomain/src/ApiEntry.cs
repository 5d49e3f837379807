namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// An application process identifier the device supports.
    /// </summary>
    [Serializable]
    public class ApiEntry : IScannerApiEntry
    {
        public uint Api { get; set; }
    }
}

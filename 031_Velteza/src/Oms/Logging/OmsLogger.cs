namespace Velteza.Oms.Logging
{
    using System.Diagnostics;

    /// <summary>
    /// The log of the OMS sessions, written to the trace listeners.
    /// </summary>
    public static class OmsLogger
    {
        public static void Info(string message)
        {
            Trace.TraceInformation("OMS: " + message);
        }

        public static void Debug(string message)
        {
            Trace.WriteLine("OMS: " + message);
        }
    }
}

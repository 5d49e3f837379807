/*
 * Turns an overloaded port into a localization key with arguments naming one port or a range of
 * ports, shown one-based.
 */
namespace Sinetplan.Domain.Converters
{
    using Sinetplan.Domain.Network;
    using Velteza.Services.Localization;

    public static class OverloadedPortToPortNameConverter
    {
        public static TranslationData Convert(AnpOverloadedPort overloadedPort)
        {
            // The single-port message with "-" is returned for null input and whenever a lookup
            // below throws, because the catch discards the error.
            TranslationData translationData = new TranslationData("Msg_Analysis_OverloadedPortToPortName_Port", new[] { "-" });

            try
            {
                if (overloadedPort != null)
                {
                    if (overloadedPort.IsPortGroup == true)
                    {
                        var asic = overloadedPort.Port.Asic;
                        // A group shows its asic's port range, e.g. MinPortId 0 and MaxPortId 7
                        // become arguments 1 and 8.
                        var minPort = asic.MinPortId + 1;
                        var maxPort = asic.MaxPortId + 1;

                        translationData = new TranslationData("Msg_Analysis_OverloadedPortToPortName_Ports", new[] { minPort.ToString(), maxPort.ToString() });
                    }
                    else
                    {
                        int portNumber = overloadedPort.Port.PortId + 1;

                        translationData = new TranslationData("Msg_Analysis_OverloadedPortToPortName_Port", new[] { (portNumber).ToString() });
                    }                   
                }
            }
            catch
            {
                //ignore
            }

            return translationData;
        }
    }
}

using System.Globalization;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Network;

namespace Sinetplan.Domain.Common
{
    /// <summary>
    /// Reads the list attributes of the switch descriptions.
    /// </summary>
    public static class AnpEnumParser
    {
        /// <summary>
        /// Reads rates in Mbit/s separated by commas, semicolons or spaces, e.g. "10,100,1000".
        /// Entries that are no number are skipped; null or empty text gives an empty list.
        /// </summary>
        public static SerializableCollection<IAnpSupportedRate> ParseSupportedRates(string supportedRates)
        {
            var rates = new SerializableCollection<IAnpSupportedRate>();
            if (string.IsNullOrEmpty(supportedRates))
            {
                return rates;
            }

            foreach (var entry in supportedRates.Split(new[] { ',', ';', ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                double rate;
                if (double.TryParse(entry, NumberStyles.Float, CultureInfo.InvariantCulture, out rate))
                {
                    rates.Add(new AnpSupportedRate(rate));
                }
            }

            return rates;
        }
    }
}

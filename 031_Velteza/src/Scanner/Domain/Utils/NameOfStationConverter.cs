using System;
using System.Linq;
using System.Text;
using Velteza.Common.Base;

namespace Velteza.Scanner.Domain.Utils
{
    /// <summary>
    /// Converts a device name as the user writes it (any characters and case) to the name of
    /// station a PROFINET device carries (labels of a-z, 0-9 and hyphens, at most 63 characters
    /// each and 240 in all) and back. A label that is not already valid is written as "xn--"
    /// followed by its Punycode form (RFC 3492, with every character other than a-z and 0-9
    /// encoded), so the conversion can be reversed.
    /// </summary>
    public class NameOfStationConverter
    {
        private const string EncodedPrefix = "xn--";
        private const int MaxLabelLength = 63;
        private const int MaxNameLength = 240;
        private const int Base = 36;
        private const int TMin = 1;
        private const int TMax = 26;
        private const int Skew = 38;
        private const int Damp = 700;
        private const int InitialBias = 72;

        private readonly INameOfStationConverterSettings settings;

        public NameOfStationConverter(INameOfStationConverterSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Returns the name of station for a device name, or a failure with the settings' message
        /// when a label or the whole name is empty or too long.
        /// </summary>
        public Result<string> GetNetworkNameOfStation(string originalNameOfStation)
        {
            var labels = (originalNameOfStation ?? string.Empty).Split('.').Select(EncodeLabel).ToList();
            var invalidLabel = labels.FirstOrDefault(l => l.Length == 0 || l.Length > MaxLabelLength);
            if (invalidLabel != null)
            {
                return Result.Fail<string>(string.Format(this.settings.GetNameOfStationLabelTooLongMessage(), invalidLabel));
            }

            var name = string.Join(".", labels);
            if (name.Length > MaxNameLength)
            {
                return Result.Fail<string>(string.Format(this.settings.GetNameOfStationTooLongMessage(), name));
            }

            return Result.Ok(name);
        }

        /// <summary>
        /// Returns the device name of a name of station; null or empty gives an empty string.
        /// </summary>
        public string GetOriginalNameOfStation(string networkNameOfStation)
        {
            return string.IsNullOrEmpty(networkNameOfStation) ? string.Empty : this.ProcessOriginalNameOfStation(networkNameOfStation);
        }

        /// <summary>
        /// Decodes each encoded label of a name of station; a label that does not decode stays as it is.
        /// </summary>
        public string ProcessOriginalNameOfStation(string networkNameOfStation)
        {
            return string.Join(".", networkNameOfStation.Split('.').Select(l => DecodeLabel(l) ?? l));
        }

        private static bool IsBasic(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9');
        }

        private static string EncodeLabel(string label)
        {
            if (label.Length == 0 || (label.All(c => IsBasic(c) || c == '-') && label[0] != '-' && label[label.Length - 1] != '-'
                && !label.StartsWith(EncodedPrefix, StringComparison.Ordinal)))
            {
                return label;
            }

            var output = new StringBuilder(EncodedPrefix);
            output.Append(label.Where(IsBasic).ToArray());
            int handled = output.Length - EncodedPrefix.Length;
            int basicCount = handled;
            if (basicCount > 0)
            {
                output.Append('-');
            }

            int n = 0, delta = 0, bias = InitialBias;
            while (handled < label.Length)
            {
                int m = label.Where(c => !IsBasic(c) && c >= n).Min(c => (int)c);
                delta += (m - n) * (handled + 1);
                n = m;
                foreach (var c in label)
                {
                    if (IsBasic(c) || c < n)
                    {
                        delta++;
                    }
                    else if (c == n)
                    {
                        int q = delta;
                        for (int k = Base; ; k += Base)
                        {
                            int t = Threshold(k, bias);
                            if (q < t)
                            {
                                break;
                            }

                            output.Append(Digit(t + ((q - t) % (Base - t))));
                            q = (q - t) / (Base - t);
                        }

                        output.Append(Digit(q));
                        bias = Adapt(delta, handled + 1, handled == basicCount);
                        delta = 0;
                        handled++;
                    }
                }

                delta++;
                n++;
            }

            return output.ToString();
        }

        /// <summary>
        /// Returns null when the label is not encoded or does not decode.
        /// </summary>
        private static string DecodeLabel(string label)
        {
            if (!label.StartsWith(EncodedPrefix, StringComparison.Ordinal))
            {
                return null;
            }

            var input = label.Substring(EncodedPrefix.Length);
            if (input.Length == 0)
            {
                return null;
            }

            int delimiter = input.LastIndexOf('-');
            var output = new StringBuilder();
            if (delimiter > 0)
            {
                if (!input.Take(delimiter).All(IsBasic))
                {
                    return null;
                }

                output.Append(input, 0, delimiter);
            }

            long n = 0, i = 0;
            int bias = InitialBias;
            for (int position = delimiter > 0 ? delimiter + 1 : 0; position < input.Length;)
            {
                long oldI = i, w = 1;
                for (int k = Base; ; k += Base)
                {
                    int digit = position < input.Length ? DigitValue(input[position++]) : -1;
                    if (digit < 0 || i > char.MaxValue * (long)(label.Length + 1))
                    {
                        return null;
                    }

                    i += digit * w;
                    int t = Threshold(k, bias);
                    if (digit < t)
                    {
                        break;
                    }

                    w *= Base - t;
                }

                bias = Adapt((int)(i - oldI), output.Length + 1, oldI == 0);
                n += i / (output.Length + 1);
                i %= output.Length + 1;
                if (n > char.MaxValue)
                {
                    return null;
                }

                output.Insert((int)i, (char)n);
                i++;
            }

            return output.ToString();
        }

        private static int Threshold(int k, int bias)
        {
            return k <= bias ? TMin : k >= bias + TMax ? TMax : k - bias;
        }

        private static char Digit(int value)
        {
            return (char)(value < 26 ? 'a' + value : '0' + value - 26);
        }

        private static int DigitValue(char c)
        {
            return c >= 'a' && c <= 'z' ? c - 'a' : c >= '0' && c <= '9' ? c - '0' + 26 : -1;
        }

        private static int Adapt(int delta, int numPoints, bool firstTime)
        {
            delta = firstTime ? delta / Damp : delta / 2;
            delta += delta / numPoints;
            int k = 0;
            while (delta > ((Base - TMin) * TMax) / 2)
            {
                delta /= Base - TMin;
                k += Base;
            }

            return k + (((Base - TMin + 1) * delta) / (delta + Skew));
        }
    }
}

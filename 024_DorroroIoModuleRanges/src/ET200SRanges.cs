/*
 * Fills a caller-supplied dictionary with named Range definitions for analog inputs, resistances,
 * thermometers, thermocouples and outputs. Each definition is created from a display name, given
 * one or two spans through AddRange, and stored under its RangeID. The constructor runs
 * CreateRanges immediately, and CreateRanges calls the five Set* groups in turn.
 * ET200SAllowedRanges later looks up its code tables against the same name strings.
 */
using System;
using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    public class ET200SRanges
    {
        public Dictionary<string, Range> Ranges { get; set; }
        /// <summary>
        /// The dictionary is written in place. Dictionary.Add throws ArgumentException if a RangeID
        /// is already present. This can happen when the dictionary already holds one of these
        /// entries, or when CreateRanges or a Set* method runs again on it, and construction then
        /// stops partway.
        /// </summary>
        public ET200SRanges(Dictionary<string, Range> ranges) {
            Ranges = ranges;
            CreateRanges();
        }
        public void CreateRanges() {
            SetInputRanges();
            SetResistance();
            SetThermometers();
            SetThermocouples();
            SetOutputRanges();

        }
        public void SetInputRanges() {
            Range range = new Range("± 80 mV");
            // Bipolar ranges pair a symmetric engineering span with the raw span -27648..27648 and
            // pass 0 as the third value. For example, "± 10 V" lists -10, 0, 10 against -27648 and
            // 27648.
            range.AddRange("mV", -80, 0, 80, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("± 2.5 V");
            range.AddRange("V", -2.5, 0,  2.5, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("± 5 V");
            range.AddRange("V", -5, 0, 5, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("± 10 V");
            range.AddRange("V", -10, 0,  10, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("1..5 V");
            // Live-zero ranges differ: the third value equals the lower bound (1 here, 4 for
            // "4..20 mA"), and the lower bound is listed against raw 0 rather than a negative
            // value.
            range.AddRange("V", 1, 1, 5, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("0..20 mA");
            range.AddRange("mA", 0, 0, 20, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("4..20 mA");
            range.AddRange("mA", 4, 4, 20, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("± 20 mA");
            range.AddRange("mA", -20, 0, 20, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);



        }

        public void SetResistance() {
            Range range = new Range("150 Ω");
            // Every resistance span starts at 0 Ω and uses the raw span 0..27648, the same as
            // "0..20 mA".
            range.AddRange("Ω", 0, 0, 150, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("300 Ω");
            range.AddRange("Ω", 0, 0, 300, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("600 Ω");
            range.AddRange("Ω", 0, 0, 600, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("3000 Ω");
            range.AddRange("Ω", 0, 0, 3000, 0, 27648, true);
            Ranges.Add(range.RangeID, range);


        }

        public void SetThermometers() {

            Range range = new Range("Pt x00 St");
            // Temperature names use the indexed overload, with index 0 holding a °C span and index
            // 1 the °F span. Example: -200 °C × 9/5 + 32 = -328 °F, and 850 °C gives 1562 °F. Raw
            // bounds here are ten times the engineering bounds. The eighth and ninth values are
            // -273.15 and 1000000 for each °C entry, and -459.67 and 1000000 for each °F entry.
            range.AddRange(0, "°C", -200, 0, 850, -2000, 8500, -273.15, 1000000, true);
            range.AddRange(1, "°F", -328, 0, 1562, -3280, 15620, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Pt x00 Cl");
            // The Cl variants use a factor of 100 instead of 10, so -120 °C is listed against
            // -12000 and 130 °C against 13000. Ni x00 Cl and Cu x0 Cl follow the same factor.
            range.AddRange(0, "°C", -120, 0, 130, -12000, 13000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -184, 0, 266, -18400, 26600, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Ni x00 St");
            range.AddRange(0, "°C", -60, 0, 250, -600, 2500, -273.15, 1000000, true);
            range.AddRange(1, "°F", -76, 0, 482, -760, 4820, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);


            range = new Range("Ni x00 Cl");
            range.AddRange(0, "°C", -60, 0, 250, -6000, 25000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -76, 0, 280, -7600, 28000, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("Cu x0 St");
            range.AddRange(0, "°C", -200, 0, 260, -2000, 2600, -273.15, 1000000, true);
            range.AddRange(1, "°F", -328, 0, 500, -3280, 5000, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("Cu x0 Cl");
            range.AddRange(0, "°C", -50, 0, 150, -5000, 15000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -58, 0, 280, -5800, 28000, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);



        }
        public void SetThermocouples() {

            Range range = new Range("Type B");
            // Thermocouple spans keep the factor of 10 in both units. For example, Type B lists
            // 0..1820 °C against 0..18200 and 32..2786.5 °F against 320..27865.
            range.AddRange(0, "°C", 0, 0, 1820, 0, 18200, -273.15, 1000000, true);
            range.AddRange(1, "°F", 32, 0, 2786.5, 320, 27865, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Type C");
            range.AddRange(0, "°C", 0, 0, 2315, 0, 23150, -273.15, 1000000, true);
            range.AddRange(1, "°F", 32, 0, 2786.5, 320, 27865, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Type E");
            range.AddRange(0, "°C", -270, 0, 1000, -2700, 10000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -454, 0, 1832, -4540, 18320, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);


            range = new Range("Type J");
            range.AddRange(0, "°C", -210, 0, 1200, -2100, 12000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -346, 0, 2192, -3460, 21920, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);


            range = new Range("Type K");
            range.AddRange(0, "°C", -270, 0, 1372, -2700, 13720, -273.15, 1000000, true);
            range.AddRange(1, "°F", -454, 0, 2501.6, -4540, 25016, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Type L");
            range.AddRange(0, "°C", -200, 0, 900, -2000, 9000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -328, 0, 1652, -3280, 16520, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);


            range = new Range("Type N");
            range.AddRange(0, "°C", -270, 0, 1300, -2700, 13000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -454, 0, 2372, -4540, 23720, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Type R, S");
            // A single entry that ET200SAllowedRanges refers to from two thermocouple codes.
            range.AddRange(0, "°C", -50, 0, 1769, -500, 17690, -273.15, 1000000, true);
            range.AddRange(1, "°F", -58, 0, 3216.2, -580, 32162, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Type T");
            range.AddRange(0, "°C", -270, 0, 400, -2700, 4000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -454, 0, 752, -4540, 7520, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);



        }

        public void SetOutputRanges() {

            // Output names carry an " out" suffix so they remain keys separate from the input
            // ranges. For example, "± 5 V out" repeats the numbers of "± 5 V".
            Range range = new Range("± 5 V out");
            range.AddRange("V", -5, 0, 5, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("± 10 V out");
            range.AddRange("V", -10, 0, 10, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("± 20 mA out");
            range.AddRange("mA", -20, 0, 20, -27648, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("1..5 V out");
            range.AddRange("V", 1, 1, 5, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
            range = new Range("4..20 mA out");
            range.AddRange("mA", 4, 4, 20, 0, 27648, true);
            Ranges.Add(range.RangeID, range);
        }

    }
}

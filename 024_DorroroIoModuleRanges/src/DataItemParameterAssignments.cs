/*
 * Fills a caller-supplied dictionary with the channel-parameter and temperature-unit parameter
 * descriptions for each I/O data item, keyed by the data item's name. The constructor stores the
 * dictionary reference and immediately calls CreateAssignments. CreateAssignments adds sixteen
 * input-channel entries, eight output-channel entries, four temperature-input entries, four
 * analog-output entries, nine value-token entries and one combined entry. Each entry is a fresh
 * ParameterAssignment whose lists hold every alternative description text under which that
 * parameter may appear, in the order they are added. Entries are added with Dictionary.Add, so the
 * target dictionary must not already hold any of these keys.
 */
using System;
using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    public class DataItemParameterAssignments
    {
        /// <summary>
        /// The dictionary is kept by reference, not copied, so every entry added below lands in the
        /// caller's object; a null argument leads to a NullReferenceException at the first Add.
        /// </summary>
        public DataItemParameterAssignments(Dictionary<string, ParameterAssignment> parameterAssignments)
        {
            ParameterAssignments = parameterAssignments;
            CreateAssignments();
        }

        #region Properties

        public Dictionary<string, ParameterAssignment> ParameterAssignments { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a key that is already present. The
        /// constructor has already called this once, so a second call on the same instance fails at
        /// the first key, "I-channel 0".
        /// </summary>
        public void CreateAssignments()
        {
            ParameterAssignment assignment;

            #region I/O

            #region Input Channels

            assignment = new ParameterAssignment();
            assignment = new ParameterAssignment();
            // One entry per input channel 0 to 15, each with twelve channel-description variants
            // and two temperature-unit variants.
            for (int x = 0; x < 16; x++)
            {
                // A new object per iteration is required; reusing one would make all sixteen keys
                // share one pair of lists.
                assignment = new ParameterAssignment();
                assignment.Channels.Add("burkert_Pressure measurement");
                assignment.Channels.Add(string.Format("Channel {0} Measure type/range", x));
                assignment.Channels.Add(string.Format("Channel {0} Type/range of measurement", x));
                assignment.TemperatureUnits.Add(string.Format("Channel {0} Temperature unit", x));

                assignment.TemperatureUnits.Add(string.Format("Temperature unit Ch.{0}", x));
                assignment.Channels.Add(string.Format("Measurement type/range, I {0}", x));

                assignment.Channels.Add(string.Format("Measurement type/area, I {0}", x));
                assignment.Channels.Add(string.Format("Measurement area, I-channel {0}", x));
                assignment.Channels.Add(string.Format("Meas:type/range channel {0}", x));
                // Integer division maps two channels to one group: x = 4 and x = 5 both give
                // "Chgr2", so neighbouring input entries share this description.
                assignment.Channels.Add(string.Format("Meas:type/range Chgr{0}", x / 2));
                assignment.Channels.Add(string.Format("Measurement type/-area Ch.{0}", x));
                assignment.Channels.Add(string.Format("F_ID_CH_MEASURING_CH{0}", x));
                assignment.Channels.Add(string.Format("F_ID_MEASURING_RANGE_CH{0}", x));
                assignment.Channels.Add(string.Format("Measurement area, I {0}", x));
                // The key uses the same x as the descriptions, so "I-channel 3" holds only texts
                // naming channel 3, or group 1 for the grouped variant.
                ParameterAssignments.Add(string.Format("I-channel {0}", x), assignment);
            }

            #endregion

            #region O-Kanal

            // Output channels 0 to 7, each with six description variants and an empty
            // TemperatureUnits list, keyed "O-channel 0" to "O-channel 7".
            for (int x = 0; x < 8; x++)
            {
                assignment = new ParameterAssignment();
                assignment.Channels.Add(string.Format("Output type/ area, O-channel {0}", x));
                assignment.Channels.Add(string.Format("Output type/range channel {0}", x));
                assignment.Channels.Add(string.Format("Output area, O-channel {0}", x));
                assignment.Channels.Add(string.Format("Output type/area Ch.{0}", x));
                assignment.Channels.Add(string.Format("Out:type/range channel {0}", x));
                assignment.Channels.Add(string.Format("Channel {0} Output type/range", x));
                ParameterAssignments.Add(string.Format("O-channel {0}", x), assignment);
            }

            #endregion

            #endregion

            #region Temperature

            // One entry per channel 0 to 3, each pairing a single measuring-type description with
            // a single temperature-unit description.
            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 0 measuring type/measuring range");
            assignment.TemperatureUnits.Add("Channel 0 temperature unit");
            ParameterAssignments.Add("E-Kanal 0", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 1 measuring type/measuring range");
            assignment.TemperatureUnits.Add("Channel 1 temperature unit");
            ParameterAssignments.Add("E-Kanal 1", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 2 measuring type/measuring range");
            assignment.TemperatureUnits.Add("Channel 2 temperature unit");
            ParameterAssignments.Add("E-Kanal 2", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 3 measuring type/measuring range");
            assignment.TemperatureUnits.Add("Channel 3 temperature unit");
            ParameterAssignments.Add("E-Kanal 3", assignment);

            #endregion

            #region Analog-Out

            // Analog-output entries for channels 0 to 3 carry only an output-type description;
            // their TemperatureUnits lists stay empty.
            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 0 output type/output range");
            ParameterAssignments.Add("A-Kanal 0", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 1 output type/output range");
            ParameterAssignments.Add("A-Kanal 1", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 2 output type/output range");
            ParameterAssignments.Add("A-Kanal 2", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("Channel 3 output type/output range");
            ParameterAssignments.Add("A-Kanal 3", assignment);

            #endregion

            #region CIM_TEMP

            // Each value key here maps to exactly one type token whose channel suffix matches the
            // key's. The final compensation key maps to a single compensation token.
            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Ai_Ch1_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Ai_Ch1", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Ai_Ch2_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Ai_Ch2", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Ai_Ch3_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Ai_Ch3", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Ai_Ch4_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Ai_Ch4", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Temp_Ch1_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Temp_Ch1", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Temp_Ch2_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Temp_Ch2", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Temp_Ch3_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Temp_Ch3", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_Temp_Ch4_Type");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Temp_Ch4", assignment);

            assignment = new ParameterAssignment();
            assignment.Channels.Add("TOK_TEMP_TC_Comp");
            ParameterAssignments.Add("TOK_CIM_TEMP_Val_Comp", assignment);

            #endregion

            #region IO-Modul

            // One entry gathers 68 type descriptions from the seven loops below under the single
            // key "DIO Modules"; it has no temperature units.
            assignment = new ParameterAssignment();
            for (int x = 0; x < 8; x++)
            {
                assignment.Channels.Add(string.Format("IO Type channel {0}", x));
            }
            for (int x = 0; x < 4; x++)
            {
                assignment.Channels.Add(string.Format("IO-Type Ch {0}", x));
            }
            // Loop bounds are used as written and differ between variants: this loop yields 8 to
            // 15, the next 9 to 16, and the last two run 0 to 15.
            for (int i = 8; i < 16; i++)
            {
                assignment.Channels.Add(string.Format("Use channel {0} as output", i));
            }
            for (int i = 9; i < 17; i++)
            {
                assignment.Channels.Add(string.Format("TOK_DIDO_Type_Ch{0}", i));
            }
            for (int i = 0; i < 8; i++)
            {
                assignment.Channels.Add(string.Format("CFU_DIDO_Type_{0}", i));
            }
            for (int i = 0; i < 16; i++)
            {
                assignment.Channels.Add(string.Format("ID_DIDO_Type_{0}", i));
            }
            for (int i = 0; i < 16; i++)
            {
                assignment.Channels.Add(string.Format("AL_IO-Type Ch {0}", i));
            }

            ParameterAssignments.Add("DIO Modules", assignment);

            #endregion
        }

        #endregion
    }
}

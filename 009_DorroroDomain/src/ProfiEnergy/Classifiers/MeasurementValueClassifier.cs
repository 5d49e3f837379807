/*
 * Fills in descriptive metadata on a PeMeasurementValue from its numeric Id using fixed lookup
 * tables. SupportedIds lists the 22 ids the class knows, and five dictionaries keyed by those same
 * ids give the name, category, subcategory, unit and data type. Classify first checks the id
 * against SupportedIds, then reads all five tables and writes the results straight into the value
 * it was given. The tables are filled once at construction and only read afterwards, so
 * PeMeasurementValueExtensions can share one instance for every call.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Domain.ProfiEnergy.Classifiers
{
    internal class MeasurementValueClassifier
    {
        /// <summary>
        /// Gatekeeper for Classify: every id here must also be a key in all five dictionaries
        /// below, because Classify indexes them directly and a key that is not present would throw
        /// KeyNotFoundException. Ids such as 0, 10 to 12 or 214 are not listed, so values with
        /// those ids pass through unchanged.
        /// </summary>
        public static readonly ushort[] SupportedIds = new ushort[]
        {
            13,
            14,
            15,
            16,
            17,
            18,
            210,
            211,
            212,
            213,

            1,
            2,
            3,
            4,
            5,
            6,

            7,
            8,
            9,

            19,
            20,
            21
        };

        /// <summary>
        /// Keys here must stay identical to SupportedIds; the order of entries does not matter for
        /// lookup.
        /// </summary>
        private readonly Dictionary<ushort, MeasurementUnitEnum> unitClassifier = new Dictionary<ushort, MeasurementUnitEnum>()
        {
            { 1,             MeasurementUnitEnum.Volts}       ,
            { 2,             MeasurementUnitEnum.Volts}       ,
            { 3,             MeasurementUnitEnum.Volts}       ,
            { 4,             MeasurementUnitEnum.Volts}       ,
            { 5,             MeasurementUnitEnum.Volts}       ,
            { 6,             MeasurementUnitEnum.Volts}       ,

            { 7,             MeasurementUnitEnum.Amperes}     ,
            { 8,             MeasurementUnitEnum.Amperes}     ,
            { 9,             MeasurementUnitEnum.Amperes}     ,

            { 13,            MeasurementUnitEnum.Watts}       ,
            { 14,            MeasurementUnitEnum.Watts}       ,
            { 15,            MeasurementUnitEnum.Watts}       ,
            
            { 16,            MeasurementUnitEnum.Var}         ,
            { 17,            MeasurementUnitEnum.Var}         ,
            { 18,            MeasurementUnitEnum.Var}         ,

            { 19,            MeasurementUnitEnum.None}        ,
            { 20,            MeasurementUnitEnum.None}        ,
            { 21,            MeasurementUnitEnum.None}        ,

            { 210,           MeasurementUnitEnum.WattHours}    ,
            { 211,           MeasurementUnitEnum.WattHours}    ,
            { 212,           MeasurementUnitEnum.VarHours}    ,
            { 213,           MeasurementUnitEnum.VarHours}    ,
        };

        /// <summary>
        /// Only the four energy ids 210 to 213 are Double; every other supported id is Float.
        /// </summary>
        private readonly Dictionary<ushort, MeasurementDataTypeEnum> dataTypeClassifier = new Dictionary<ushort, MeasurementDataTypeEnum>()
        {
            { 1,             MeasurementDataTypeEnum.Float}         ,
            { 2,             MeasurementDataTypeEnum.Float}         ,
            { 3,             MeasurementDataTypeEnum.Float}         ,
            { 4,             MeasurementDataTypeEnum.Float}         ,
            { 5,             MeasurementDataTypeEnum.Float}         ,
            { 6,             MeasurementDataTypeEnum.Float}         ,

            { 7,             MeasurementDataTypeEnum.Float}         ,
            { 8,             MeasurementDataTypeEnum.Float}         ,
            { 9,             MeasurementDataTypeEnum.Float}         ,

            { 13,            MeasurementDataTypeEnum.Float}         ,
            { 14,            MeasurementDataTypeEnum.Float}         ,
            { 15,            MeasurementDataTypeEnum.Float}         ,
            
            { 16,            MeasurementDataTypeEnum.Float}         ,
            { 17,            MeasurementDataTypeEnum.Float}         ,
            { 18,            MeasurementDataTypeEnum.Float}         ,

            { 19,            MeasurementDataTypeEnum.Float}         ,
            { 20,            MeasurementDataTypeEnum.Float}         ,
            { 21,            MeasurementDataTypeEnum.Float}         ,

            { 210,           MeasurementDataTypeEnum.Double}        ,
            { 211,           MeasurementDataTypeEnum.Double}        ,
            { 212,           MeasurementDataTypeEnum.Double}        ,
            { 213,           MeasurementDataTypeEnum.Double}        ,
        };

        /// <summary>
        /// Ids 13 to 18 all read "Power" here, so active and reactive power are told apart only by
        /// the subcategory table.
        /// </summary>
        private readonly Dictionary<ushort, string> categoryClassifier = new Dictionary<ushort, string>()
        {
            { 1,             "Voltage"        }    ,
            { 2,             "Voltage"        }    ,
            { 3,             "Voltage"        }    ,
            { 4,             "Voltage"        }    ,
            { 5,             "Voltage"        }    ,
            { 6,             "Voltage"        }    ,

            { 7,             "Current"        }    ,
            { 8,             "Current"        }    ,
            { 9,             "Current"        }    ,

            { 13,            "Power"          }    ,
            { 14,            "Power"          }    ,
            { 15,            "Power"          }    ,
            
            { 16,            "Power"          }    ,
            { 17,            "Power"          }    ,
            { 18,            "Power"          }    ,

            { 19,            "Power Factor"   }    ,
            { 20,            "Power Factor"   }    ,
            { 21,            "Power Factor"   }    ,

            { 210,           "Energy"         }    ,
            { 211,           "Energy"         }    ,
            { 212,           "Energy"         }    ,
            { 213,           "Energy"         }    ,
        };

        /// <summary>
        /// Ids 7 to 9 and 19 to 21 use the literal string "None", not null or empty, so every
        /// supported id gets a non-empty subcategory.
        /// </summary>
        private readonly Dictionary<ushort, string> subCategoryClassifier = new Dictionary<ushort, string>()
        {
            { 1,             "Neutral Conductor Voltage" }    ,
            { 2,             "Neutral Conductor Voltage" }    ,
            { 3,             "Neutral Conductor Voltage" }    ,
            { 4,             "Phase Voltage"             }    ,
            { 5,             "Phase Voltage"             }    ,
            { 6,             "Phase Voltage"             }    ,

            { 7,             "None"                      }    ,
            { 8,             "None"                      }    ,
            { 9,             "None"                      }    ,

            { 13,            "Active Power"              }    ,
            { 14,            "Active Power"              }    ,
            { 15,            "Active Power"              }    ,
            
            { 16,            "Reactive Power"            }    ,
            { 17,            "Reactive Power"            }    ,
            { 18,            "Reactive Power"            }    ,

            { 19,            "None"                      }    ,
            { 20,            "None"                      }    ,
            { 21,            "None"                      }    ,

            { 210,           "Active Energy"             }    ,
            { 211,           "Active Energy"             }    ,
            { 212,           "Reactive Energy"           }    ,
            { 213,           "Reactive Energy"           }    ,
        };

        /// <summary>
        /// Names repeat across groups, so Name alone does not identify a measurement: 7, 13, 16 and
        /// 19 are all "Phase a", and 210 and 212 are both "Total Import". Only the pairing with
        /// CategoryString or SubCategoryString tells them apart.
        /// </summary>
        private readonly Dictionary<ushort, string> nameClassifier = new Dictionary<ushort, string>()
        {
            { 1,             "Phase a-n" }    ,
            { 2,             "Phase b-n" }    ,
            { 3,             "Phase c-n" }    ,
            { 4,             "Phase a-b" }    ,
            { 5,             "Phase b-c" }    ,
            { 6,             "Phase c-a" }    ,

            { 7,             "Phase a"   }    ,
            { 8,             "Phase b"   }    ,
            { 9,             "Phase c"   }    ,

            { 13,            "Phase a" }    ,
            { 14,            "Phase b" }    ,
            { 15,            "Phase c" }    ,

            { 16,            "Phase a" }    ,
            { 17,            "Phase b" }    ,
            { 18,            "Phase c" }    ,

            { 19,            "Phase a" }    ,
            { 20,            "Phase b" }    ,
            { 21,            "Phase c" }    ,

            { 210,           "Total Import" }    ,
            { 211,           "Total Export" }    ,
            { 212,           "Total Import" }    ,
            { 213,           "Total Export" }    ,
        };

        /// <summary>
        /// Overwrites Name, CategoryString, SubCategoryString, Units and DataType in place and
        /// returns nothing. Example: an Id of 212 gives Name "Total Import", CategoryString
        /// "Energy", SubCategoryString "Reactive Energy", Units VarHours and DataType Double. A
        /// null value throws NullReferenceException on the first line.
        /// </summary>
        public void Classify(PeMeasurementValue value)
        {
            var valueId = value.Id;

            // Linear scan of the 22-element array. An unsupported id returns before any property
            // is touched, so earlier values on the object stay as they were.
            if (!SupportedIds.Contains(value.Id))
            {
                return;
            }

            // Direct indexing works only because the check above admits just the ids that every
            // table holds.
            value.Name = this.nameClassifier[valueId];
            value.CategoryString = this.categoryClassifier[valueId];
            value.SubCategoryString = this.subCategoryClassifier[valueId];
            value.Units = this.unitClassifier[valueId];
            value.DataType = this.dataTypeClassifier[valueId];
        }
    }
}

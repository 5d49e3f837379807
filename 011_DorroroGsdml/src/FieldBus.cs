/*
 * Serializable data classes describing one fieldbus entry: its type, input and output length
 * limits, parameter adaptations that pair an original module parameter with a modified one, and
 * limitation definitions and descriptions carrying a value and a text id. They only hold values
 * and do not check or link their contents.
 */
using System;
using System.Collections.Generic;

namespace Dorroro.Gsdml
{
    [Serializable]
    public class FieldBus
    {
        public FieldBusType Type { get; set; }

        public IOConfigData IoConfigData { get; set; }

        public List<ParameterAdaptation> ParameterAdaptation { get; set; }


        public List<LimitationDefinition> LimitationDefinitions { get; set; }

        public Limitation Limitation { get; set; }

        /// <summary>
        /// Only the two lists are created, so callers can add to them at once; IoConfigData and
        /// Limitation stay null until assigned.
        /// </summary>
        public FieldBus()
        {
            this.LimitationDefinitions = new List<LimitationDefinition>();
            this.ParameterAdaptation = new List<ParameterAdaptation>();
        }
    }

    [Serializable]
    public class IOConfigData
    {
        public int MaxInputLenght { get; set; }

        public int MaxOutputLenght { get; set; }

        public bool LengthIncludesDataStatus { get; set; }
    }

    [Serializable]
    public class LimitationDefinition
    {
        public byte LimitationCategory { get; set; }

        public bool IsSupported { get; set; }

        public LimitationDescription Name { get; set; }

        public LimitationDescription InfoText { get; set; }
    }

    [Serializable]
    public class ParameterAdaptation
    {
        public string TextId { get; set; }

        public ushort ParameterRecordDataItemIndex { get; set; }

        public string RestrictedAllowedValues { get; set; }

        public string DefaultValue { get; set; }


        /// <summary>
        /// Original and ModifiedParameter are independent references; nothing here copies one into
        /// the other or keeps them in step.
        /// </summary>
        public ModuleParameter Original { get; set; }


        public ModuleParameter ModifiedParameter { get; set; }
    }

    [Serializable]
    public class Limitation
    {
        public LimitationDefinition LimitationDefinition { get; set; }

        public LimitationDescription Description { get; set; }
    }


    [Serializable]
    public class LimitationDescription
    {
        public string Value { get; set; }

        public string TexId { get; set; }
    }
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Languages
{
    [GeneratedCode("System.Xml", "4.6.81.0"), DesignerCategory("code"),
     XmlType(Namespace = "http://siemens.com/DeviceDescriptionSchema"), Serializable, XmlRoot("Text",
         Namespace = "http://siemens.com/DeviceDescriptionSchema", IsNullable = true)]
    public class AnpText : AnpBase
    {
        [XmlAttribute(AttributeName = "TextId")]
        public int TextId
        {
            get => textId;
            set
            {
                textId = value;
                OnPropertyChanged(nameof(TextId));
            }
        }

        [XmlText]
        public string Value
        {
            get => value;
            set
            {
                this.value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public AnpText Clone()
        {
            return new AnpText { TextId = TextId, Value = Value };
        }

        private int textId;
        private string value;
    }
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Languages
{
    [GeneratedCode("System.Xml", "4.6.81.0"), DesignerCategory("code"),
     XmlType(Namespace = "http://siemens.com/DeviceDescriptionSchema"), XmlRoot("Language",
         Namespace = "http://siemens.com/DeviceDescriptionSchema", IsNullable = true),
     Serializable]
    public class AnpLanguage : AnpBase
    {
        public AnpLanguage()
        {
            textList = new SerializableCollection<AnpText>();
        }

        [XmlElement(ElementName = "TextList")]
        public SerializableCollection<AnpText> TextList
        {
            get => textList;
            set
            {
                textList = value;
                OnPropertyChanged(nameof(TextList));
            }
        }

        [XmlAttribute(AttributeName = "Culture")]
        public string Culture
        {
            get => culture;
            set
            {
                culture = value;
                OnPropertyChanged(nameof(Culture));
            }
        }

        public AnpLanguage Clone()
        {
            var result = new AnpLanguage { Culture = Culture };
            foreach (var anpText in TextList)
            {
                var text = anpText.Clone();
                result.TextList.Add(text);
            }

            return result;
        }

        private SerializableCollection<AnpText> textList;
        private string culture;
    }
}

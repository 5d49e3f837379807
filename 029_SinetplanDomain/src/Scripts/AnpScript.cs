/*
 * Holds one script's metadata and source code as an XML-serializable object. Each setter stores
 * its value and then raises a change notification through OnPropertyChanged, which it inherits
 * from AnpBase. Metadata is written as attributes of an AnpRule element. The code body travels as
 * that element's text through CodeCData, which wraps Code in a CDATA section on write and unwraps
 * it on read. Path, IsChanged, IsValidated and Code are marked XmlIgnore, so the serializer never
 * writes them directly.
 */
namespace Sinetplan.Domain.Scripts
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using Common;
    using Properties;
    using Dorroro.Utilities.SerializableCollections;


    [XmlRoot(ElementName = "AnpRule")]
    [Serializable]
    public class AnpScript : AnpBase, IAnpScript
    {
        private string name;
        private string description;
        private string version;
        private string author;
        private string company;
        private DateTime creationDate;
        private DateTime modificationDate;
        private string source;
        private string code;
        private string path;
        private string fullQualifiedClassName;

        /// <summary>
        /// These are in-memory flags for editing and validation state. The serializer skips them,
        /// so a freshly deserialized script starts with both flags false.
        /// </summary>
        private bool isChanged;
        private bool isValidated;


        [XmlIgnore]
        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                OnPropertyChanged("IsChanged");
            }
        }


        [XmlIgnore]
        public bool IsValidated
        {
            get { return isValidated; }
            set
            {
                isValidated = value;
                OnPropertyChanged("IsValidated");
            }
        }


        [XmlIgnore]
        public string Path
        {
            get { return path; }
            set
            {
                path = value;
                OnPropertyChanged("Path");
            }
        }


        /// <summary>
        /// Joins name and version with one space; for example, Name "Filter" and Version "2.1" give
        /// "Filter 2.1". The value has no setter and is not serialized, so it is recomputed on
        /// every read.
        /// </summary>
        [XmlIgnore]
        public string UniqueName
        {
            get { return Name + " " + Version; }
        }


        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;

                // UniqueName depends on Name, so its notification is raised here too. The Version
                // setter does the same.
                OnPropertyChanged("Name");
                OnPropertyChanged("UniqueName");
            }
        }


        [XmlAttribute("FullQualifiedClassName")]
        public string FullQualifiedClassName
        {
            get { return fullQualifiedClassName; }
            set
            {
                fullQualifiedClassName = value;
                OnPropertyChanged("FullQualifiedClassName");
            }
        }


        [XmlAttribute("Description")]
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }


        [XmlAttribute("Version")]
        public string Version
        {
            get { return version; }
            set
            {
                version = value;
                OnPropertyChanged("Version");
                OnPropertyChanged("UniqueName");
            }
        }


        [XmlAttribute("Author")]
        public string Author
        {
            get { return author; }
            set
            {
                author = value;
                OnPropertyChanged("Author");
            }
        }


        [XmlAttribute("Company")]
        public string Company
        {
            get { return company; }
            set
            {
                company = value;
                OnPropertyChanged("Company");
            }
        }


        [XmlAttribute("CreationDate")]
        public DateTime CreationDate
        {
            get { return creationDate; }
            set
            {
                creationDate = value;
                OnPropertyChanged("CreationDate");
            }
        }


        [XmlAttribute("ModificationDate")]
        public DateTime ModificationDate
        {
            get { return modificationDate; }
            set
            {
                modificationDate = value;
                OnPropertyChanged("ModificationDate");
            }
        }


        [XmlAttribute("Source")]
        public string Source
        {
            get { return source; }
            set
            {
                source = value;
                OnPropertyChanged("Source");
            }
        }


        /// <summary>
        /// XmlSerializer reads and writes the element text through this array instead of through
        /// Code. A CDATA section keeps characters such as &lt; and &amp; in the script without
        /// escaping.
        /// </summary>
        [XmlText]
        public XmlNode[] CodeCData
        {
            get
            {
                // Every read builds a new CDATA node from the current Code. The XmlDocument serves
                // only as a node factory.
                var dom = new XmlDocument();
                return new XmlNode[]{dom.CreateCDataSection(
                Code)};
            }
            set
            {
                // A missing node array clears Code instead of failing.
                if ((value == null))
                {
                    Code = null;
                    return;
                }

                // Exactly one node is accepted. Zero or several nodes raise
                // InvalidOperationException, with the count formatted into the message.
                if ((value.Length != 1))
                {
                    throw new InvalidOperationException(string.Format(
                        Resources.Msg_AnpDomain_AnpScript_ExceptionMessage01, value.Length));
                }

                XmlNode buffer = value[0];
                if ((buffer == null))
                {
                    throw new InvalidOperationException(
                        Resources.Msg_AnpDomain_AnpScript_ExceptionMessage02);
                }

                // The Value of a CDATA or text node is its raw content, so Code receives the
                // script text without the CDATA markers.
                Code = buffer.Value;
            }
        }


        /// <summary>
        /// Holds the script text itself. It is excluded from serialization because CodeCData
        /// carries it.
        /// </summary>
        [XmlIgnore]
        public string Code
        {
            get { return code; }
            set
            {
                code = value;
                OnPropertyChanged("Code");
            }
        }
    }
}

/*
 * Holds one project's data model: its network and topology, type plates, groups, switch
 * descriptions, scripts and descriptive metadata, with the metadata written as XML attributes.
 * Most setters raise property-change notifications. Setting Name or CompanyLogo copies those
 * values into GroupInfo and into the optional grouped device through UpdateGroup. Assigning a
 * grouped device links it back to this project and marks the project as templated. Changes inside
 * GroupInfo are relayed through a weak subscription to GroupInfoPropertyChanged, and
 * ShouldSerialize methods leave GroupInfo and TemplateName out of the XML when they do not apply.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Dorroro.Domain;
using Sinetplan.Domain.Common;
using System.Xml.Serialization;
using Sinetplan.Domain.Groups;
using Sinetplan.Domain.Network;
using Sinetplan.Domain.Properties;
using Sinetplan.Domain.Project;
using Sinetplan.Domain.Scripts;
using Sinetplan.Domain.SwitchDescriptions;
using Sinetplan.Domain.TypePlates;
using Velteza.Common;

namespace Sinetplan.Domain
{
    [Serializable]
    public class AnpProject : AnpBase, IAnpProject
    {
        private IAnpProject template;
        private string name;
        private string companyLogo;
        private string contactDetails;
        
        private IAnpDevice groupedDevice;
        
        private bool isTemplated;
        
        private string templateName;
        
        private string imageDirectory;
        private string anpGsdmlDirectory;
        
        private string description;
        private AnpGroupInfo groupInfo;
        private AnpProjectInfo projectInfo;
        private bool isSelected;
        private bool isExpanded;
        private bool isExpandedLvl1;
        private bool isExpandedLvl2;
        /// <summary>
        /// Full path of the logo chosen at run time; it is never serialized, while CompanyLogo
        /// keeps only the relative form.
        /// </summary>
        private string pathToCompanyLogo;
        private AnpGraphInfo graphInfo;
        private object amlObject;
        private bool isAmlObject;
        private bool isAmlObjectGroup;

        public AnpProject()
            : this(Resources.Msg_AnpDomain_AnpProject_DefaultProjectName)
        {
            // CreationDate is set only by this constructor; the name-taking constructor leaves it
            // at DateTime's default value.
            CreationDate = DateTime.Now;
            GroupInfo = new AnpGroupInfo();
            GraphInfo = new AnpGraphInfo();
        }

        /// <summary>
        /// Order matters here: GroupInfo must exist before Name is assigned, because the Name
        /// setter pushes the name into GroupInfo through UpdateGroup. Network must exist before
        /// Topology is assigned, because the Topology property stores its value inside
        /// Network.Topology.
        /// </summary>
        public AnpProject(string name)
        {
            GroupInfo = new AnpGroupInfo();
            GraphInfo = new AnpGraphInfo();
            ProjectInfo = new AnpProjectInfo();
            Name = name;
            // Stamps the project with the version of the running application.
            ProjectVersion = ApplicationInfo.Version.ToString();
            Network = new AnpNetwork();
            TypePlates = new AnpTypePlates();
            Groups = new AnpGroups();
            SwitchDescriptions = new AnpSwitchDescriptions();
            Scripts = new AnpScripts();
            Topology = new Topology {IsStep7 = true};

            Network.Topology.Topology = Topology;


            GroupInfo.Name = name;
        }

        [XmlIgnore]
        public IAnpDevice GroupedDevice
        {
            get { return groupedDevice; }
            // Clearing the device with null only resets the field; IsTemplated and the device held
            // by the network topology are left as they were.
            set
            {
                groupedDevice = value;
                if (groupedDevice != null)
                {
                    groupedDevice.Group = this;
                    IsTemplated = true;
                    Network.Topology.GroupedDevice = groupedDevice;
                    // PathToCompanyLogo falls back to CompanyLogo, so the device gets the full
                    // logo path if one was chosen, otherwise the relative name, otherwise an empty
                    // string.
                    groupedDevice.Image = !string.IsNullOrEmpty(PathToCompanyLogo) ? PathToCompanyLogo : string.Empty;
                }

                OnPropertyChanged("GroupedDevice");
            }
        }

        [XmlElement(ElementName = "ProjectInfo")]
        public AnpProjectInfo ProjectInfo
        {
            get { return projectInfo; }
            set
            {
                projectInfo = value;
                OnPropertyChanged("ProjectInfo");
            }
        }

        [XmlElement(ElementName = "GroupInfo")]
        public AnpGroupInfo GroupInfo
        {
            get { return groupInfo; }
            set
            {
                // The handler is detached from the previous instance first, so its later changes
                // are no longer relayed once it has been replaced.
                if (groupInfo != null)
                {
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(groupInfo, "PropertyChanged", GroupInfoOnPropertyChanged);
                }

                groupInfo = value;

                if (groupInfo != null)
                {
                    // With a weak subscription, the GroupInfo does not keep this project alive
                    // through its event.
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(groupInfo, "PropertyChanged", GroupInfoOnPropertyChanged);
                }
                
                OnPropertyChanged("GroupInfo");
            }
        }

        /// <summary>
        /// Re-raises each GroupInfo change with this project as the sender rather than the
        /// GroupInfo, so listeners only need to watch the project.
        /// </summary>
        private void GroupInfoOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (GroupInfoPropertyChanged != null)
            {
                GroupInfoPropertyChanged(this, propertyChangedEventArgs);
            }
        }

        /// <summary>
        /// XmlSerializer calls this by naming convention; the GroupInfo element is written only
        /// while a grouped device is attached.
        /// </summary>
        public bool ShouldSerializeGroupInfo()
        {
            return GroupedDevice != null;
        }

        #region Properties
        [XmlAttribute(AttributeName="ProjectVersion")]
        public string ProjectVersion { get; set;}
        
        [XmlAttribute(AttributeName = "Name")]
        public string Name
        {
            get { return name; }
            set
            {
                // UpdateGroup runs before the notification, so listeners already see the group and
                // device renamed.
                name = value;
                UpdateGroup();
                OnPropertyChanged("Name");
            }
        }

        [XmlAttribute(AttributeName = "Description")]
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        [XmlAttribute(AttributeName = "Author")]
        public string Author { get; set; }
        
        [XmlAttribute(AttributeName = "CompanyName")]
        public string CompanyName { get; set; }

        [XmlAttribute(AttributeName = "CompanyLogo")]
        public string CompanyLogo
        {
            get { return companyLogo; }
            set
            {
                companyLogo = value;
                OnPropertyChanged("CompanyLogo");
                // Here the notification fires before UpdateGroup, the reverse of the order used in
                // Name.
                UpdateGroup();
            }
        }

        [XmlIgnore]
        public string PathToCompanyLogo
        {
            get
            {
                // When no full path has been set, for example after loading from XML, the stored
                // relative logo name is returned instead.
                if (string.IsNullOrEmpty(pathToCompanyLogo))
                {
                    return CompanyLogo;
                }

                return pathToCompanyLogo;

            }
            set
            {
                pathToCompanyLogo = value;

                OnPropertyChanged("PathToCompanyLogo");

                // Keeps the full path in memory but stores only the file name under Images. For
                // example, "C:\pics\logo.png" gives CompanyLogo "Images\logo.png", and that
                // assignment runs UpdateGroup again.
                if (!string.IsNullOrEmpty(pathToCompanyLogo))
                {
                    string file = System.IO.Path.GetFileName(PathToCompanyLogo);

                    var newFile = System.IO.Path.Combine("Images", file);
                    CompanyLogo = newFile;
                }
                else
                {
                    // A null or empty path also empties CompanyLogo, so the getter then returns an
                    // empty string.
                    CompanyLogo = string.Empty;
                }
            }
        }

        [XmlAttribute(AttributeName = "ContactDetails")]
        public string ContactDetails
        {
            get { return contactDetails; }
            set
            {
                contactDetails = value;
                OnPropertyChanged("ContactDetails");
            }
        }
        [XmlAttribute(AttributeName="CreationDate")]
        public DateTime CreationDate { get; set; }
        
        [XmlAttribute(AttributeName="ModificationDate")]
        public DateTime ModificationDate { get; set; }

        [XmlIgnore]
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        [XmlIgnore]
        public bool IsExpandedLvl1
        {
            get { return isExpandedLvl1; }
            set
            {
                isExpandedLvl1 = value;
                OnPropertyChanged("IsExpandedLvl1");
            }
        }

        [XmlIgnore]
        public bool IsExpandedLvl2
        {
            get { return isExpandedLvl2; }
            set
            {
                isExpandedLvl2 = value;
                OnPropertyChanged("IsExpandedLvl2");
            }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        [XmlIgnore]
        public string Path { get; set; }

        [XmlElement(ElementName = "Network")]
        public AnpNetwork Network { get; set; }

        [XmlIgnore]
        public AnpTypePlates TypePlates { get; set; }
        
        [XmlIgnore]
        public AnpSwitchDescriptions SwitchDescriptions { get; set; }

        [XmlIgnore]
        public IAnpProject Template
        {
            get { return template; }
            set
            {
                template = value;

                // The template object itself is not serialized; only its name survives, through
                // TemplateName.
                if (template != null)
                {
                    IsTemplated = true;
                    TemplateName = template.Name;
                }
                else
                {
                    IsTemplated = false;
                    TemplateName = string.Empty;
                }

                OnPropertyChanged("Template");
            }
        }

        [XmlAttribute(AttributeName = "TemplateName")]
        public string TemplateName
        {
            get { return templateName; }
            set
            {
                templateName = value;

                OnPropertyChanged("TemplateName");
            }
        }

        public bool ShouldSerializeTemplateName()
        {
            // Omits the TemplateName attribute when it is null or empty.
            return !string.IsNullOrEmpty(TemplateName);
        }

        [XmlIgnore]
        public bool IsTemplated
        {
            get { return isTemplated; }
            set
            {
                // Only notifies listeners; it can be set by the Template or GroupedDevice setters,
                // and nothing here resets it except assigning a null Template.
                isTemplated = value;

                OnPropertyChanged("IsTemplated");
            }
        }       
        
        [XmlIgnore]
        public AnpGroups Templates { get; set; }
        
        [XmlIgnore]
        public AnpGroups Groups { get; set; }
        [XmlIgnore]
        public AnpScripts Scripts { get; set; }
        
        [XmlIgnore]
        public Topology Topology { get { return Network.Topology.Topology; } set { Network.Topology.Topology = value; } }

        /// <summary>
        /// Serialized with the project; this class never changes it and only stores the value for
        /// callers.
        /// </summary>
        [XmlAttribute(AttributeName="NextElementId")]
        public int NextElementId { get; set; }

        /// <summary>
        /// Not serialized, so after a load it always starts as false.
        /// </summary>
        [XmlIgnore]
        public bool IsChanged { get; set; }

        [XmlIgnore]
        public AnpGraphInfo GraphInfo
        {
            get { return graphInfo; }
            set
            {
                graphInfo = value;
                OnPropertyChanged("GraphInfo");
            }
        }

        #region AML

        [XmlIgnore]
        public object AmlObject
        {
            get { return amlObject; }
            set
            {
                amlObject = value;
                OnPropertyChanged("AmlObject");
            }
        }

        [XmlIgnore]
        public bool IsAmlObject
        {
            get { return isAmlObject; }
            set
            {
                isAmlObject = value;
                OnPropertyChanged("IsAmlObject");
            }
        }

        [XmlIgnore]
        public bool IsAmlObjectGroup
        {
            get { return isAmlObjectGroup; }
            set
            {
                isAmlObjectGroup = value;
                OnPropertyChanged("IsAmlObjectGroup");
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Raised only from GroupInfoOnPropertyChanged, and only while a GroupInfo instance is
        /// attached.
        /// </summary>
        public event PropertyChangedEventHandler GroupInfoPropertyChanged;

        #region Methods

        /// <summary>
        /// Keeps the group metadata and the grouped device in step with Name and CompanyLogo.
        /// GroupInfo gets the relative logo, such as "Images\logo.png", while the device gets
        /// PathToCompanyLogo, which may be the full path. Both targets are null-checked, so this is
        /// safe to call while the constructor is still running.
        /// </summary>
        private void UpdateGroup()
        {
            if(GroupInfo != null)
            {
                GroupInfo.Name = Name;
                GroupInfo.Image = CompanyLogo;
            }
            if (GroupedDevice != null)
            {
                GroupedDevice.Name = Name;
                // A non-empty CompanyLogo selects PathToCompanyLogo, which gives the full path if
                // one was set, otherwise the same relative name.
                GroupedDevice.Image = !string.IsNullOrEmpty(CompanyLogo) ? PathToCompanyLogo : string.Empty;
            }
        }

        /// <summary>
        /// Clears only the network; metadata, groups, scripts, type plates and switch descriptions
        /// are left untouched.
        /// </summary>
        public void Clear()
        {
            Network.Clear();
        }
        #endregion Methods
    }
}

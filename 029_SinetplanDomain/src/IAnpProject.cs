using System;
using System.ComponentModel;
using Dorroro.Domain;
using Sinetplan.Domain.Converters;
using Sinetplan.Domain.Groups;
using Sinetplan.Domain.Network;
using Sinetplan.Domain.Project;
using Sinetplan.Domain.Scripts;
using Sinetplan.Domain.SwitchDescriptions;

namespace Sinetplan.Domain
{
    /// <summary>
    /// The new members Topology and Template hide members of the same name on the base interface.
    /// </summary>
    public interface IAnpProject : IViewProperties, INotifyPropertyChanged
    {
        string ProjectVersion { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        string Author { get; set; }

        /// <summary>
        ///     The name of the company
        /// </summary>
        string CompanyName { get; set; }

        /// <summary>
        ///     The companys logo as PNG base64
        /// </summary>
        string CompanyLogo { get; set; }

        string ContactDetails { get; set; }

        DateTime CreationDate { get; set; }

        DateTime ModificationDate { get; set; }

        string Path { get; set; }

        string PathToCompanyLogo { get; set; }

        AnpNetwork Network { get; set; }

        TypePlates.AnpTypePlates TypePlates { get; set; }

        AnpSwitchDescriptions SwitchDescriptions { get; set; }

        AnpGroups Groups { get; set; }

        AnpScripts Scripts { get; set; }

        /// <summary>
        /// Hides the base Topology. Callers using the base interface type get the base member.
        /// </summary>
        new Topology Topology { get; set; }

        /// <summary>
        /// The template which is used for this project
        /// </summary>
        new IAnpProject Template { get; set; }

        /// <summary>
        /// Kept alongside Template so the template can be referred to by name.
        /// </summary>
        string TemplateName { get; set; }

        /// <summary>
        /// Indicates that the project uses a project template
        /// </summary>
        bool IsTemplated { get; set; }

        IAnpDevice GroupedDevice { get; set; }

        /// <summary>
        /// A Id for network elements. Every interface, device, ... gets an unique id
        /// </summary>
        int NextElementId { get; set; }

        /// <summary>
        /// Contains information about the group planning
        /// </summary>
        AnpGroupInfo GroupInfo { get; set; }

        /// <summary>
        /// Contains information about the project planning progress
        /// </summary>
        AnpProjectInfo ProjectInfo { get; set; }

        object AmlObject { get; set; }

        bool IsAmlObject { get; set; }

        bool IsAmlObjectGroup { get; set; }

        /// <summary>
        /// Raised separately from PropertyChanged, so listeners interested in group info must
        /// subscribe to this event.
        /// </summary>
        event PropertyChangedEventHandler GroupInfoPropertyChanged;

        bool IsSelected { get; set; }

        bool IsChanged { get; set; }

        /// <summary>
        /// Drops the references this project holds.
        /// </summary>
        void Clear();
    }
}

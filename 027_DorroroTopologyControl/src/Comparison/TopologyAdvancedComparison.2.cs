/*
 * Keeps the working state of an advanced comparison of two topologies: the domain objects of each,
 * the objects found in only one of them, the device names of each, a flag for hiding views, and a
 * source and a destination project. Every field is static, so all instances, including each new
 * one the factory returns, share the same lists and projects.
 */
using System;
using System.Collections.Generic;
using Dorroro.API.Interfaces.CopyPaste;
using Dorroro.API.Interfaces.Selection;
using Dorroro.API.Interfaces.Topology;
using Dorroro.API.Selection;
using Dorroro.BeginControl;
using Dorroro.BeginControl.ViewModel;
using Dorroro.Domain.Interfaces;
using Dorroro.Domain.Selection;
using Dorroro.Gui.Common.Editors;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Interfaces;
using Dorroro.Gui.Common.Interfaces.Export;
using Dorroro.Gui.Common.ViewModels;
using Dorroro.Gui.Controls;
using Dorroro.LicenseManagment.Utilities.Events;
using Dorroro.LicenseManagment.Utilities.Interfaces;
using Dorroro.LicenseManagment.Utilities.Interfaces.Application;
using Dorroro.LicenseManagment.Utilities.Interfaces.Licensing;
using Dorroro.LicenseManagment.Utilities.Licensing;
using Dorroro.Main;
using Dorroro.Main.Localization;
using Dorroro.Starter.Interfaces.Modules;
using Dorroro.TopologyControl.Controls.Nodes.Devices;
using Dorroro.TopologyControl.Controls.ViewModels;
using Dorroro.TopologyControl.Controls.ViewModels.Edges;
using Dorroro.TopologyControl.Controls.ViewModels.Nodes.Base;
using Dorroro.TopologyControl.Controls.ViewModels.Nodes.Devices;
using Dorroro.TopologyControl.Controls.ViewModels.Nodes.Other;
using Dorroro.TopologyControl.Controls.ViewModels.Nodes.Ports;
using Dorroro.TopologyControl.Export.ViewModel;
using Dorroro.TopologyControl.Sorting;
using Dorroro.TopologyControl.TopologyHelpers;
using Dorroro.Utilities.AppException;
using Dorroro.Utilities.AutomaticConfig;
using Dorroro.Utilities.HelperClasses;
using Dorroro.Utilities.Interfaces.HelpClasses;
using Prism.Events;

namespace Dorroro.TopologyControl.Comparison
{
    public class TopologyAdvancedComparison
    {
		/// <summary>
		/// Looked up anew on each access; the as cast gives null when the view's model is not an
		/// AdvancedComparisonViewModel, so callers get null rather than an exception.
		/// </summary>
		private AdvancedComparisonViewModel VModel => BeginModule.AdvancedComparisonView.ViewModel as AdvancedComparisonViewModel;		

		/// <summary>
		/// These lists and the name lists below have no initializer and stay null until assigned.
		/// </summary>
		private static List<DomainObject> _firstTopologie;
		private static List<DomainObject> _secondTopologie;
		private static List<DomainObject> _outOnlyFirstTopologie;
		private static List<DomainObject> _outOnlySecondTopologie;		

		private static List<string> _namesOfDevicesInFirstTopologie;
		private static List<string> _namesOfDevicesInSecondTopologie;

		private static bool _hideViews;

		/// <summary>
		/// Created once with the type and then shared, unlike the lists above, which start null.
		/// </summary>
		private static DomainProject _sourceProject = new DomainProject();
		private static DomainProject _destinationProject = new DomainProject();


	}
}

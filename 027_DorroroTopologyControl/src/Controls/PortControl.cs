/*
 * A user control that holds one port's data and settings its template can bind to. These cover a
 * tooltip template with an enable flag, a custom content template with a visibility flag, port
 * type visibility and style, the enclosing graph layout, a context menu and an automation class
 * name. Every property is a plain dependency property with no change callback, so setting one runs
 * no code in this class. Its only behaviour is creating an automation peer that carries ClassName.
 */
using System.Windows;
using System.Windows.Controls;
using Dorroro.TopologyControl.DeviceEncapsulations;
using GraphSharp.Controls;

namespace Dorroro.TopologyControl.Controls
{
    public class PortControl : UserControl
    {
        
        /// <summary>
        /// Null until assigned; nothing here checks that data is present before the template binds
        /// to it.
        /// </summary>
        public static readonly DependencyProperty PortDataProperty = DependencyProperty.Register(
            "PortData", typeof(PortData), typeof(PortControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Metadata is given no default, so the template is null until set.
        /// </summary>
        public static readonly DependencyProperty PortToolTipTemplateProperty = DependencyProperty.Register(
            "PortToolTipTemplate", typeof(ControlTemplate), typeof(PortControl), new UIPropertyMetadata());

        /// <summary>
        /// Also null by default; IsCustomContentVisible decides whether this template is meant to
        /// be shown.
        /// </summary>
        public static readonly DependencyProperty CustomContentTemplateProperty = DependencyProperty.Register(
            "CustomContentTemplate", typeof(ControlTemplate), typeof(PortControl), new UIPropertyMetadata());

        /// <summary>
        /// False by default, so custom content stays off unless a caller turns it on.
        /// </summary>
        public static readonly DependencyProperty IsCustomContentVisibleProperty = DependencyProperty.Register(
            "IsCustomContentVisible", typeof(bool), typeof(PortControl), new UIPropertyMetadata(false));

        /// <summary>
        /// True by default, unlike the other flags, so a tooltip is enabled unless switched off.
        /// </summary>
        public static readonly DependencyProperty IsToolTipEnabledProperty = DependencyProperty.Register(
            "IsToolTipEnabled", typeof(bool), typeof(PortControl), new UIPropertyMetadata(true));

        /// <summary>
        /// False by default; PortTypeStyle matters to the template only once this is turned on.
        /// </summary>
        public static readonly DependencyProperty IsPortTypeVisibleProperty = DependencyProperty.Register(
            "IsPortTypeVisible", typeof(bool), typeof(PortControl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty PortTypeStyleProperty = DependencyProperty.Register(
            "PortTypeStyle", typeof(Style), typeof(PortControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Typed as a GraphSharp layout, letting the port's template reach the graph that contains
        /// it.
        /// </summary>
        public static readonly DependencyProperty RootLayoutProperty = DependencyProperty.Register(
            "RootLayout", typeof(IGraphLayout), typeof(PortControl), new UIPropertyMetadata(null));

        /// <summary>
        /// No default value, so the menu is null until a caller supplies one.
        /// </summary>
        public static readonly DependencyProperty CustomContextMenuProperty = DependencyProperty.Register(
            "CustomContextMenu", typeof(ContextMenu), typeof(PortControl), new UIPropertyMetadata());
        
        /// <summary>
        /// Defaults to an empty string, which is what the automation peer receives if this is never
        /// set.
        /// </summary>
        public static readonly DependencyProperty ClassNameProperty = DependencyProperty.Register(
            "ClassName", typeof(string), typeof(PortControl), new UIPropertyMetadata(string.Empty));

        public PortData PortData
        {
            get { return (PortData)GetValue(PortDataProperty); }
            set { SetValue(PortDataProperty, value); }
        }

        public ControlTemplate PortToolTipTemplate
        {
            get { return (ControlTemplate)GetValue(PortToolTipTemplateProperty); }
            set { SetValue(PortToolTipTemplateProperty, value); }
        }

        public ControlTemplate CustomContentTemplate
        {
            get { return (ControlTemplate)GetValue(CustomContentTemplateProperty); }
            set { SetValue(CustomContentTemplateProperty, value); }
        }

        public bool IsCustomContentVisible
        {
            get { return (bool)GetValue(IsCustomContentVisibleProperty); }
            set { SetValue(IsCustomContentVisibleProperty, value); }
        }

        public bool IsToolTipEnabled
        {
            get { return (bool)GetValue(IsToolTipEnabledProperty); }
            set { SetValue(IsToolTipEnabledProperty, value); }
        }

        public bool IsPortTypeVisible
        {
            get { return (bool)GetValue(IsPortTypeVisibleProperty); }
            set { SetValue(IsPortTypeVisibleProperty, value); }
        }

        public Style PortTypeStyle
        {
            get { return (Style)GetValue(PortTypeStyleProperty); }
            set { SetValue(PortTypeStyleProperty, value); }
        }

        public IGraphLayout RootLayout
        {
            get { return (IGraphLayout)GetValue(RootLayoutProperty); }
            set { SetValue(RootLayoutProperty, value); }
        }

        public ContextMenu CustomContextMenu
        {
            get { return (ContextMenu)GetValue(CustomContextMenuProperty); }
            set { SetValue(CustomContextMenuProperty, value); }
        }

        /// <summary>
        /// Passes the ClassName value current at the time the peer is built.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new GenericAutomationPeer(this, ClassName);
        }

        public string ClassName
        {
            get { return (string)GetValue(ClassNameProperty); }
            set { SetValue(ClassNameProperty, value); }
        }

    }
}

/*
 * Picks the WPF data template for motor starter items. A single motor starter view model gets
 * MotorStarterTemplate, a container view model gets MotorStarterContainerTemplate, and any other
 * item falls back to the base selector's choice. Both templates are set from outside, usually in
 * XAML.
 */
using ModulesInterop.ModuleTemplates.MotorStarterModule.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.IoCheckerControls.TemplateSelectors
{
    public class MotorStarterTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MotorStarterTemplate { get; set; }

        public DataTemplate MotorStarterContainerTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is MotorStarterDataViewModel)
            {
                return MotorStarterTemplate;
            }
            else if (item is MotorStarterContainerDataViewModel)
            {
                return MotorStarterContainerTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}

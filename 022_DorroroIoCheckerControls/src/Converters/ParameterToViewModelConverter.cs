using Dorroro.Gsdml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ModulesInterop;
using Velteza.Common;
using Velteza.Common.Extensions;
using Dorroro.IoCheckerControls.ViewModels;
using Dorroro.IoCheckerControls.Properties;

namespace Dorroro.IoCheckerControls.Converters
{
    /// <summary>
    /// Multi value converter for converting list of <see cref="ModuleParameter"/>
    /// to <see cref="ParameterViewModel"/> representing Module Configuration
    /// </summary>
    public class ParameterToViewModelConverter : IMultiValueConverter
    {
        
        /// <summary>
        /// Converts <see cref="ModuleParameter"/> to <see cref="ParameterViewModel"/>
        /// </summary>
        /// <param name="values">value[0]  is assumed to be list of <see cref="ModuleParameter"/> </param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The view models are wrapped in a ListCollectionView so that grouping can be added to
            // the view without changing the collection.
            var parametersViewModels = new ObservableCollection<ParameterViewModel>();
            var viewModels = new ListCollectionView(parametersViewModels);

            // values[0] has to be a List<ModuleParameter>; any other type gives null, and the
            // converter then returns null.
            var parameters = values[0].HasSetValue() ? values[0] as List<ModuleParameter> : null;
            // A missing or wrongly typed module becomes null. ParameterViewModel's
            // SetParameterName dereferences it, so a non-empty parameter list with no module would
            // throw.
            var module = values[1].HasSetValue() ? values[1] as IoCheckerModule : null;

            if (parameters != null)
            {
                ParameterViewModel parameterViewModel;
                if (parameters.Count > 0)
                {
                    foreach (var moduleParameter in parameters)
                    {
                        parameterViewModel = new ParameterViewModel(moduleParameter, module);
                        parametersViewModels.Add(parameterViewModel);
                    }
                }
                else
                {
                    //if there are no parameters, return view model with empty parameter
                    parameterViewModel = new ParameterViewModel(new ModuleParameter() { Description = Resources.Msg_IoCheckerControls_Converters_ParameterToViewModel_NotEditableParameters });
                    // The placeholder is built without a module. It carries only a description,
                    // used as the note that nothing is editable.
                    parameterViewModel.IsEmpty = true;
                    parametersViewModels.Add(parameterViewModel);
                }


                // Grouping is enabled only when at least one parameter has a group. If so,
                // parameters without a group collect under a null group.
                if (parameters.Any(p => !string.IsNullOrEmpty(p.Group)))
                {
                    // Groups by the path through the view model's Parameter property, because the
                    // items are ParameterViewModel rather than ModuleParameter.
                    viewModels.GroupDescriptions.Add(new PropertyGroupDescription("Parameter.Group"));
                }

                return viewModels;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }   
}

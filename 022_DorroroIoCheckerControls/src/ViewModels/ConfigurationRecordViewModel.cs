/*
 * Wraps each ModuleParameter in a ParameterViewModel for editing, and ConfigurationRecordViewModel
 * builds one such wrapper per parameter of a ConfigurationRecord. A wrapper listens to the
 * parameter's PropertyChanged through a weak event subscription. It shows the value either as an
 * allowed key/value pair (SelectedValue) or as a bit checkbox (IsChecked), and sets ValueChanged
 * once the value moves. Construction first sets Parameter, then subscribes, then syncs the
 * selection and default. When a module is given, it also rewrites "Channel N" names for digital
 * modules longer than 8.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dorroro.Gsdml;
using Dorroro.Gui.Common.ViewModels;
using ModulesInterop;
using Velteza.Common;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class ParameterViewModel : ViewModelBase, IDisposable
    {
        private ModuleParameter parameter;
        private object defaultValue;
        private IoCheckerModule module;
        /// <summary>
        /// Set while Parameter_PropertyChanged re-syncs the selection, so a value change raised
        /// during that re-sync does not start another.
        /// </summary>
        private bool innerUpdate;
        private string parameterName;
        /// <summary>
        /// Last value seen by this wrapper. Setters store the pre-change value here so the change
        /// handler can tell that the value moved.
        /// </summary>
        private object oldValue;
        private bool valueChanged;
        /// <summary>
        /// Pair last assigned to SelectedValue. The getter looks up only its Key.
        /// </summary>
        private KeyValuePair<string, string> selectedItem;

        /// <summary>
        /// Built without a module, so SetParameterName is not called and UpdateTemperatureParameter
        /// does nothing.
        /// </summary>
        public ParameterViewModel(ModuleParameter parameter)
        {
            Parameter = parameter;
            // Removing before adding leaves at most one subscription of this handler. The weak
            // manager keeps the parameter from holding this wrapper alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);
            // The selection list starts as the full allowed list. SelectedValue reads only
            // LimitedAllowedValues, which others may later narrow.
            parameter.LimitedAllowedValues = parameter.AllowedValues;
            SetSelectedValue();
            SetDefaultValue();
        }


        public ParameterViewModel(ModuleParameter parameter, IoCheckerModule module)
        {
            Parameter = parameter;
            // Module is assigned before SetSelectedValue, so the SelectedValue setter's
            // temperature-unit update already reaches the module during construction.
            Module = module;

            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);
            parameter.LimitedAllowedValues = parameter.AllowedValues;
            SetSelectedValue();
            SetDefaultValue();
            // Only this constructor calls it, because SetParameterName dereferences Module.
            SetParameterName();
        }



        /// <summary>
        /// Name of parameter
        /// </summary>
        public string ParameterName
        {
            get { return parameterName; }
            set
            {
                parameterName = value;
                OnPropertyChanged(nameof(ParameterName));
            }
        }

        /// <summary>
        /// Parameter 
        /// </summary>
        public ModuleParameter Parameter
        {
            get
            {
                return parameter;
            }
            set
            {
                parameter = value;
                OnPropertyChanged(nameof(Parameter));
            }
        }

        /// <summary>
        /// Related module
        /// </summary>
        public IoCheckerModule Module
        {
            get
            {
                return module;
            }
            set
            {
                module = value;
                OnPropertyChanged(nameof(Module));
            }
        }

        public bool IsEmpty
        {
            get;
            set;
        }


        /// <summary>
        /// Indicates whether parameter is bit type
        /// </summary>
        public bool IsBit
        {
            get
            {
                return Parameter.DataType == ModuleParameterDataType.Bit;
            }
        }


        /// <summary>
        /// Inidicates whether parameter value is set to 1 (true)
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // True only for exactly 1. A value of 2 converts to 2 and reads as unchecked.
                return Convert.ToInt64(Parameter.Value) == 1;
            }
            set
            {
                // Writes a long 0 or 1, and only when it differs. The write raises the parameter's
                // PropertyChanged, which sets ValueChanged through Parameter_PropertyChanged.
                var newValue = Convert.ToInt64(value ? 1 : 0);
                if (Convert.ToInt64(Parameter.Value) != newValue)
                {
                    oldValue = Parameter.Value;
                    Parameter.Value = newValue;
                }
                OnPropertyChanged(nameof(IsChecked));
            }
        }


        /// <summary>
        /// Inidicates whether parameter value is on of limited values
        /// </summary>
        public KeyValuePair<string, string> SelectedValue
        {
            get
            {
                KeyValuePair<string, string> value;

                // Looks up the remembered key in the current limited list. If it is absent, the
                // getter falls back to the first entry, or to an empty pair when the list is
                // empty. Example: remembered key "K", limited list ["A","B"], so "A" is returned.
                var values = Parameter.LimitedAllowedValues.Where(p => p.Key == selectedItem.Key).ToList();
                if (values.Any())
                {
                    value = values.FirstOrDefault();
                }
                else
                {
                    value = Parameter.LimitedAllowedValues.FirstOrDefault();
                }


                return value;
            }
            set
            {
                // Compares the string form of the current value with the pair's Value and writes
                // that string into Parameter.Value only when they differ.
                if (Parameter.Value.ToString() != value.Value)
                {
                    oldValue = Parameter.Value;
                    Parameter.Value = value.Value;
                }
                selectedItem = value;
                UpdateTemperatureParameter();
                OnPropertyChanged(nameof(SelectedValue));
            }
        }


        /// <summary>
        /// Parameter's default value
        /// </summary>
        public object DefaultValue
        {
            get
            {
                return defaultValue;
            }
            private set
            {
                defaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        /// <summary>
        /// Indicates whether parameter's value was changed
        /// </summary>
        public bool ValueChanged
        {
            get
            {
                return valueChanged;
            }
            private set
            {
                // Raises PropertyChanged only on an actual change, so repeated true assignments
                // notify once.
                if (valueChanged != value)
                {
                    valueChanged = value;
                    OnPropertyChanged(nameof(ValueChanged));
                }
            }
        }

        public void Parameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    // Both sides are object, so this compares references. After a setter stores
                    // oldValue and writes a new object, the check passes and oldValue catches up.
                    if (oldValue != Parameter.Value)
                    {
                        ValueChanged = true;
                        oldValue = Parameter.Value;
                    }

                    // Both bound views are refreshed on every value change, whichever of them
                    // caused it.
                    OnPropertyChanged(nameof(SelectedValue));
                    OnPropertyChanged(nameof(IsChecked));
                    // Re-syncing calls the SelectedValue setter, which can write Parameter.Value
                    // and re-enter this handler. The flag stops that nested call from syncing
                    // again.
                    if (innerUpdate == false)
                    {
                        innerUpdate = true;
                        SetSelectedValue();
                        innerUpdate = false;
                    }

                    break;
                // The selection is not recomputed here. If the remembered key has left the limited
                // list, the SelectedValue getter falls back to the list's first entry.
                case "LimitedAllowedValues":
                    OnPropertyChanged(nameof(SelectedValue));
                    OnPropertyChanged(nameof(IsChecked));
                    break;
            }
        }

        private void UpdateTemperatureParameter()
        {
            if (Module != null)
            {
                // Hands the parameter to the module after each selection. This is skipped for
                // wrappers built without a module.
                Module.SetAllowedTemperatureUnits(Parameter);
            }
        }

        private void SetSelectedValue()
        {
            if (Parameter.HasAllowedValuesSet)
            {
                // Matches by the string form of the current value. If nothing matches,
                // the selection and the parameter's value are left as they are.
                var values = Parameter.AllowedValues.Where(p => p.Value == Parameter.Value.ToString()).ToList();
                if (values.Any())
                {
                    SelectedValue = values.First();
                }
            }
        }

        private void SetDefaultValue()
        {
            if (Parameter.HasAllowedValuesSet)
            {
                // FirstOrDefault over pairs yields an empty pair, not null, when nothing matches.
                // So once allowed values are set, DefaultValue is always a boxed pair and the
                // fallback below does not apply.
                var values = Parameter.AllowedValues.Where(p => p.Value == Parameter.DefaultValue.ToString());
                DefaultValue = values.FirstOrDefault();
            }

            // Reached with null only when the parameter has no allowed values set.
            if (DefaultValue == null)
            {
                DefaultValue = Parameter.DefaultValue;
            }
        }

        private void SetParameterName()
        {
            ParameterName = Parameter.Description;
            // Example: a digital module with data length 16 and description "Channel 10" gives num
            // 10, slotOffset 1 and channelOffset 2. The second word is then replaced by the name
            // resolved for the device ID with those offsets. "Channel" alone or "Channel X" stays
            // unchanged.
            if (Module.Category == IoCheckerModuleCategory.Digital
                && GetModuleDataLength() > 8
                && ParameterName.StartsWith("Channel"))
            {

                string[] split = ParameterName.Split(' ');

                if (split.Length > 1)
                {
                    var num = 0;
                    if (int.TryParse(split[1], out num))
                    {
                        var slotOffset = num / 8;
                        var channelOffset = num % 8;
                        var deviceId = Module.Device.DeviceID;

                        split[1] = Domain.Utils.ChannelConverter.ResolveDigitalChannelName(deviceId, slotOffset, channelOffset);
                        ParameterName = string.Join(" ", split);
                    }
                }
            }
        }

        /// <summary>
        /// Adds up the data-type lengths of every input item and then every output item across all
        /// submodules, in the units GetDataTypeLength returns.
        /// </summary>
        private int GetModuleDataLength()
        {
            var dataLength = 0;
            foreach (var submodule in Module.Module.Submodules)
            {
                foreach (var input in submodule.IoDataInfo.Input)
                {
                    dataLength += InitConvertor.GetDataTypeLength(input.DataType, input.Length, false);
                }
            }

            foreach (var submodule in Module.Module.Submodules)
            {
                foreach (var output in submodule.IoDataInfo.Output)
                {
                    dataLength += InitConvertor.GetDataTypeLength(output.DataType, output.Length, false);
                }
            }

            return dataLength;
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IDisposable reference. After the base
        /// dispose it drops the weak subscription so the parameter stops notifying this wrapper.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            base.Dispose();
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);
        }
    }

    /// <summary>
    /// Encapsulates <see cref="ConfigurationRecord"/>
    /// </summary>
    public class ConfigurationRecordViewModel : ViewModelBase
    {
        private ConfigurationRecord record;
        private ObservableCollection<ParameterViewModel> parameters;

        /// <summary>
        /// Parameters must exist before AddParameters fills it. The wrappers get no module, so
        /// their names stay as described and no temperature updates occur.
        /// </summary>
        public ConfigurationRecordViewModel(ConfigurationRecord record)
        {
            Record = record;
            Parameters = new ObservableCollection<ParameterViewModel>();
            AddParameters(Record.Parameters);
        }

        /// <summary>
        /// <see cref="ConfigurationRecord"/>
        /// </summary>
        public ConfigurationRecord Record
        {
            get
            {
                return record;
            }
            private set
            {
                record = value;
                OnPropertyChanged(nameof(Record));
            }
        }

        /// <summary>
        /// List of <see cref="ParameterViewModel"/>
        /// </summary>
        public ObservableCollection<ParameterViewModel> Parameters
        {
            get
            {
                return parameters;
            }
            private set
            {
                parameters = value;
                OnPropertyChanged(nameof(Parameters));
            }
        }


        private void AddParameters(List<ModuleParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                // Each record parameter gets its own wrapper and subscription, in the record's
                // list order.
                var parameterViewModel = new ParameterViewModel(parameter);
                Parameters.Add(parameterViewModel);
            }
        }
    }
}

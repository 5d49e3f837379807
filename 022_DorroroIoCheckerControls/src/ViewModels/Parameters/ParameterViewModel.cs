using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Prism.Events;
using Velteza.Common.Base;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    /// <summary>
    /// Class ParameterViewModel.
    /// Implements the <see cref="Velteza.Common.Base.BasicViewModel" />
    /// </summary>
    /// <seealso cref="Velteza.Common.Base.BasicViewModel" />
    public class ParameterViewModel : BasicViewModel
    {
        /// <summary>
        /// The event aggregator
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// The parameter
        /// </summary>
        private ModuleParameter parameter;
        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        /// <value>The parameter.</value>
        public ModuleParameter Parameter
        {
            get
            {
                return parameter;
            }
            set
            {
                if (parameter != null)
                {
                    UnsubscribeEvents();
                }
                parameter = value;
                InitializeParameter();
                OnPropertyChanged("Parameter");
            }
        }

        /// <summary>
        /// Channel
        /// </summary>
        private ParameterChannelIdentifiers channel;
        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public ParameterChannelIdentifiers Channel
        {
            get
            {
                return channel;
            }
            set
            {
                channel = value;
                OnPropertyChanged("Channel");
            }
        }

        /// <summary>
        /// The is selected
        /// </summary>
        private bool isSelected = false;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The parameter group
        /// </summary>
        private string parameterGroup;
        /// <summary>
        /// Gets or sets the parameter group.
        /// </summary>
        /// <value>The parameter group.</value>
        public string ParameterGroup
        {
            get
            {
                return parameterGroup;
            }
            set
            {
                parameterGroup = value;
                OnPropertyChanged("ParameterGroup");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is bit.
        /// </summary>
        /// <value><c>true</c> if this instance is bit; otherwise, <c>false</c>.</value>
        public bool IsBit
        {
            get
            {
                return Parameter.DataType == ModuleParameterDataType.Bit;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value><c>true</c> if this instance is checked; otherwise, <c>false</c>.</value>
        public bool IsChecked
        {
            get
            {
                // Only the value 1 counts as checked; any other value, 0 included, shows as
                // unchecked.
                return Convert.ToInt64(Parameter.Value) == 1;
            }

            set
            {
                // The value is written only when it differs, so ValueChanged is not set and no
                // change event fires when the box is set to its current state.
                if (Convert.ToInt64(Parameter.Value) != Convert.ToInt64(value))
                {
                    this.oldValue = Parameter.Value;
                    Parameter.Value = Convert.ToInt64(value);
                }
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// The old value
        /// </summary>
        private object oldValue;
        /// <summary>
        /// The module
        /// </summary>
        private IModule module;
        /// <summary>
        /// The selected item
        /// </summary>
        private KeyValuePair<string, string> selectedItem;
        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        /// <value>The selected value.</value>
        public KeyValuePair<string, string> SelectedValue
        {
            get
            {
                KeyValuePair<string, string> selected;
                // Looks up the last selected key in the current limited list; if that key is no
                // longer offered, the first offered entry is shown instead, or a default pair when
                // the list is empty.
                var listValueItem = Parameter.LimitedAllowedValues.Where<KeyValuePair<string, string>>(p => p.Key == selectedItem.Key)
                                                                  .ToList();
                if (listValueItem.Count != 0)
                {
                    selected = listValueItem.FirstOrDefault<KeyValuePair<string, string>>();
                }
                else
                {
                    selected = Parameter.LimitedAllowedValues.FirstOrDefault<KeyValuePair<string, string>>();
                }

                return selected;
            }

            set
            {
                // Compares by text because Value may hold a number while the list entries hold
                // strings.
                if (Parameter.Value.ToString() != value.Value)
                {
                    this.oldValue = Parameter.Value;
                    Parameter.Value = value.Value;
                }
                // The key is stored even when the value is unchanged, so the getter can find the
                // entry again once the limited list is replaced.
                this.selectedItem = value;
               
                // Applied after every selection, so a change here can narrow the allowed units of
                // a temperature parameter on the same module.
                UpdateTemperatureParameter();
                OnPropertyChanged("SelectedValue");
            }
        }

        /// <summary>
        /// The default value
        /// </summary>
        private object defaultValue;
        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public object DefaultValue
        {
            get
            {
                return defaultValue;
            }

            private set
            {
                defaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        /// <summary>
        /// The value changed
        /// </summary>
        private bool valueChanged;
        /// <summary>
        /// Gets a value indicating whether [value changed].
        /// </summary>
        /// <value><c>true</c> if [value changed]; otherwise, <c>false</c>.</value>
        public bool ValueChanged
        {
            get
            {
                return valueChanged;
            }
            private set
            {
                // Raises the change event only on a real transition; once true, nothing in this
                // class sets it back to false.
                if (valueChanged != value)
                {
                    valueChanged = value;
                    OnPropertyChanged("ValueChanged");
                }
            }
        }

        /// <summary>
        /// The inner update
        /// </summary>
        private bool innerUpdate;

        /// <summary>
        /// Whether this instance has been cleared
        /// </summary>
        private bool isCleared;

        /// <summary>
        /// Gets or sets the module.
        /// </summary>
        /// <value>The module.</value>
        public IModule Module
        {
            get
            {
                return module;
            }
            set
            {
                module = value;
                OnPropertyChanged("Module");
            }
        }


        /// <summary>
        /// The parameter assigner
        /// </summary>
        private ParameterAllowedValuesAssigner parameterAssigner;
        /// <summary>
        /// Gets or sets the parameter assigner.
        /// </summary>
        /// <value>The parameter assigner.</value>
        public ParameterAllowedValuesAssigner ParameterAssigner
        {
            get 
            { 
                return parameterAssigner;
            }

            set
            { 
                parameterAssigner = value; 
                OnPropertyChanged("ParameterAssigner"); 
            }
        }

        /// <summary>
        /// The is empty
        /// </summary>
        private bool isEmpty;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
            set
            {
                isEmpty = value;
                OnPropertyChanged("IsEmpty");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterViewModel" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        public ParameterViewModel(IEventAggregator eventAggregator)
            : base()
        {     
            this.eventAggregator = eventAggregator;     
            ParameterGroup = string.Empty;
            Channel = new ParameterChannelIdentifiers();
        }      

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Unhooks from the model first, so the view model can be released even if the model
            // lives longer.
            UnsubscribeEvents();
            Channel?.Clear();
            // From now on incoming model changes are ignored until a new Parameter is assigned.
            isCleared = true;
        }

        /// <summary>
        /// Unsubscribes the events.
        /// </summary>
        private void UnsubscribeEvents()
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);            
        }

        /// <summary>
        /// Initializes the parameter.
        /// </summary>
        private void InitializeParameter()
        {
            //remove event handler to prevent registration multiple
            //times the same event
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);
            //assign event handler
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(parameter, "PropertyChanged", Parameter_PropertyChanged);

            // The limited list starts as the full allowed list each time a model is assigned.
            Parameter.LimitedAllowedValues = Parameter.AllowedValues;
            this.isCleared = false;
            // Selection runs before the default is set so it matches the value the model already
            // has.
            SetSelectedValue();
            SetDefaultValue();
        }

        /// <summary>
        /// Parameters the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.isCleared)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case "Value":
                    // Compares references, so boxed numbers with the same value still count as a
                    // change.
                    if (this.oldValue != Parameter.Value)
                    {
                        ValueChanged = true;
                        this.oldValue = Parameter.Value;
                    }

                    OnPropertyChanged("SelectedValue");
                    OnPropertyChanged("IsChecked");
                    OnPropertyChanged("LongNumberValue");

                    // The guard stops the SelectedValue setter, which can write Value again, from
                    // coming back through this handler without end.
                    if (!this.innerUpdate)
                    {
                        this.innerUpdate = true;
                        this.SetSelectedValue();
                        this.innerUpdate = false;
                    }
                    break;

                case "LimitedAllowedValues":
                    OnPropertyChanged("SelectedValue");
                    OnPropertyChanged("IsChecked");
                    break;
            }
        }

        /// <summary>
        /// Sets the selected value.
        /// </summary>
        private void SetSelectedValue()
        {
            if (Parameter.HasAllowedValuesSet)
            {
                var selectedValue = Parameter.AllowedValues.Where<KeyValuePair<string, string>>(p => p.Value == Parameter.Value.ToString());
                if (selectedValue.Any())
                {
                    SelectedValue = selectedValue.FirstOrDefault<KeyValuePair<string, string>>();
                }
            }
        }

        /// <summary>
        /// Sets the default value.
        /// </summary>
        private void SetDefaultValue()
        {
            if (Parameter.HasAllowedValuesSet)
            {
                // Maps the model default to its list entry, for example default "2" gives the
                // entry whose value is "2".
                var selectedValue = Parameter.AllowedValues.Where<KeyValuePair<string, string>>(p => p.Value ==
                                                                                                Parameter.DefaultValue.ToString());
                DefaultValue = selectedValue.FirstOrDefault<KeyValuePair<string, string>>();
            }

            // A KeyValuePair is a boxed struct and never null, so this fallback to the raw default
            // applies only when no allowed list is set.
            if (this.DefaultValue == null)
            {
                DefaultValue = Parameter.DefaultValue;
            }
        }

        /// <summary>
        /// Updates the temperature parameter.
        /// </summary>
        private void UpdateTemperatureParameter()
        {
            if (this.ParameterAssigner != null)
            {
                this.ParameterAssigner.SetAllowedTemperatureUnits(this.Module, this.Parameter);
            }
        }
    }
}

/*
 * Lets XAML set Min, Max and RangeName on an element and pushes each new value into the validation
 * rules of that element's bindings. A change to any of these attached properties runs
 * OnAttachedPropertyChanged. It finds the dependency properties declared as public static fields
 * on the element's type, takes the binding of each data-bound one, and sets every rule property
 * whose name matches the changed property. StringDataViewModel is a bindable holder for a text
 * value with a range name, limits and a validation message.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class MinMaxRange : DependencyObject
    {
        /// <summary>
        /// The changed callback runs only when a value differs from the default, so a rule keeps
        /// its own setting until the attached property is set.
        /// </summary>
        public static readonly DependencyProperty RangeNameProperty =
            DependencyProperty.RegisterAttached("RangeName", typeof(object), typeof(MinMaxRange),
                new UIPropertyMetadata(string.Empty, OnAttachedPropertyChanged));

        public static object GetRangeName(DependencyObject obj)
        {
            return obj.GetValue(RangeNameProperty);
        }

        public static void SetRangeName(DependencyObject obj, string value)
        {
            obj.SetValue(RangeNameProperty, value);
        }

        public static readonly DependencyProperty MinProperty =
            DependencyProperty.RegisterAttached("Min", typeof(object), typeof(MinMaxRange),
                new UIPropertyMetadata(null, OnAttachedPropertyChanged));

        public static object GetMin(DependencyObject obj)
        {
            return obj.GetValue(MinProperty);
        }

        public static void SetMin(DependencyObject obj, int value)
        {
            obj.SetValue(MinProperty, value);
        }

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.RegisterAttached("Max", typeof(object), typeof(MinMaxRange),
                new UIPropertyMetadata(null, OnAttachedPropertyChanged));

        public static object GetMax(DependencyObject obj)
        {
            return obj.GetValue(MaxProperty);
        }

        public static void SetMax(DependencyObject obj, int value)
        {
            obj.SetValue(MaxProperty, value);
        }

        private static void OnAttachedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // FlattenHierarchy adds public statics inherited from base types, so properties such
            // as TextBox.TextProperty on a TextBox are found together with those declared on its
            // base classes.
            var rangeProperties = obj.GetType().GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(f => f.FieldType == typeof(DependencyProperty))
                .Select(f => f.GetValue(null))
                .Cast<DependencyProperty>()
                .ToList();

            foreach (var p in rangeProperties)
            {
                // Unbound properties are skipped. GetBinding returns null for a MultiBinding or
                // PriorityBinding, so their rules are not updated.
                if (!BindingOperations.IsDataBound(obj, p)) continue;
                var b = BindingOperations.GetBinding(obj, p);
                if (b == null) continue;
                foreach (var r in b.ValidationRules)
                {
                    // Matching is by name only. Setting Max on an element reaches the Max property
                    // of each rule that has one, e.g. StringLengthValidation.Max, and the value is
                    // passed exactly as set.
                    foreach (var prop in r.GetType().GetProperties().Where(prop => prop.Name.Equals(e.Property.Name)))
                        prop.SetValue(r, e.NewValue, null);
                }
            }
        }
    }

    /// <summary>
    /// Each setter raises PropertyChanged with its property's name, so bound views follow every
    /// change, including those made in the constructor.
    /// </summary>
    public class StringDataViewModel : Velteza.UI.Common.ViewModels.ViewModelBase
    {
        private string data;
        private double min;
        private double max;
        private string rangeName;
        private string validationMessage;

        public StringDataViewModel(string data, 
                                   string rangeName,
                                   double min, 
                                   double max) 
        {
            this.Data = data;
            this.RangeName = rangeName;
            this.Min = min;
            this.Max = max;
        }

        public string Data
        {
            get
            {
                return data; 
            }
            set
            {
                data = value;
                this.OnPropertyChanged("Data");
            }
        }

        public string RangeName
        {
            get
            {
                return rangeName;
            }
            set
            {
                rangeName = value;
                this.OnPropertyChanged("RangeName");
            }
        }

        public string ValidationMessage
        {
            get
            {
                return validationMessage;
            }
            set
            {
                validationMessage = value;
                this.OnPropertyChanged("ValidationMessage");
            }
        }

        public double Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
                this.OnPropertyChanged("Min");
            }
        }

        public double Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                this.OnPropertyChanged("Max");
            }
        }
    }
}

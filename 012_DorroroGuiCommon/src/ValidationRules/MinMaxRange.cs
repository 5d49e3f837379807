/*
 * Lets XAML attach RangeName, Min and Max values to an element and pushes each change into the
 * validation rules of that element's bindings. When an attached value changes, the callback
 * collects every public static DependencyProperty field on the element's type and its base types.
 * For each of those properties that is data-bound, it sets the same-named property on every rule
 * of the Binding. A rule without such a property is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class MinMaxRange : DependencyObject
    {
        /// <summary>
        /// All three are typed object, so the getters return whatever was stored, while the setter
        /// helpers take a string or an int.
        /// </summary>
        public static readonly DependencyProperty RangeNameProperty = DependencyProperty.RegisterAttached("RangeName", typeof(object), typeof(MinMaxRange), new UIPropertyMetadata(string.Empty, OnAttachedPropertyChanged));
        public static readonly DependencyProperty MinProperty = DependencyProperty.RegisterAttached("Min", typeof(object), typeof(MinMaxRange), new UIPropertyMetadata(null, OnAttachedPropertyChanged));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.RegisterAttached("Max", typeof(object), typeof(MinMaxRange), new UIPropertyMetadata(null, OnAttachedPropertyChanged));

        public static object GetRangeName(DependencyObject obj)
        {
            return obj.GetValue(RangeNameProperty);
        }

        public static void SetRangeName(DependencyObject obj, string value)
        {
            obj.SetValue(RangeNameProperty, value);
        }

        public static object GetMin(DependencyObject obj)
        {
            return obj.GetValue(MinProperty);
        }

        public static void SetMin(DependencyObject obj, int value)
        {
            obj.SetValue(MinProperty, value);
        }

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
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);

            List<DependencyProperty> dpList = new List<DependencyProperty>();
            foreach (FieldInfo field in fields)
            {
                if (field.FieldType == typeof(DependencyProperty))
                {
                    dpList.Add((DependencyProperty)field.GetValue(null));
                }
            }

            // Only bindings that exist when the value changes are updated. An attached value
            // applied before its binding exists does not reach the rules until it changes again.
            foreach (var property in dpList)
            {
                if (BindingOperations.IsDataBound(obj, property))
                {
                    // GetBinding returns null for other binding kinds such as MultiBinding, and
                    // those are skipped.
                    Binding binding = BindingOperations.GetBinding(obj, property);

                    if (binding != null)
                    {
                        foreach (ValidationRule rule in binding.ValidationRules)
                        {
                            PropertyInfo[] originalRuleProperties = rule.GetType().GetProperties();

                            foreach (var originalProperty in originalRuleProperties)
                            {
                                // Matching uses the attached property's registered name, so a
                                // change to "Max" assigns e.NewValue to a rule's Max property.
                                if (originalProperty.Name.Equals(e.Property.Name))
                                {
                                    originalProperty.SetValue(rule, e.NewValue, null);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Attached Min and Max properties that push their values into the validation rules of an element's
 * bindings. Whenever either one is set, the change callback finds every public static dependency
 * property field on the element's type and keeps those that are data-bound. It then sets the
 * same-named property, Min or Max, on each validation rule of each such binding. Rules without
 * such a property are left alone.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ModulesInterop.ValidationRules
{
  public class MinMaxRange : DependencyObject
  {
    /// <summary>
    /// Typed object with a null default; both properties share the callback, which uses
    /// e.Property.Name to pick the rule property to set.
    /// </summary>
    public static readonly DependencyProperty MinProperty
                  = DependencyProperty.RegisterAttached(
                            "Min",       // Property name
                           typeof(object),     // Property type
                           typeof(MinMaxRange),  // Owner type
                           new UIPropertyMetadata(null,
                                          new PropertyChangedCallback(OnAttachedPropertyChanged)));

    public static readonly DependencyProperty MaxProperty
                  = DependencyProperty.RegisterAttached(
                            "Max",
                            typeof(object),
                            typeof(MinMaxRange),
                            new UIPropertyMetadata(null,
                                          new PropertyChangedCallback(OnAttachedPropertyChanged)));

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

    private static void OnAttachedPropertyChanged(DependencyObject obj,
                                           DependencyPropertyChangedEventArgs e)
    {
      // FlattenHierarchy includes static fields inherited from base classes, so dependency
      // properties declared on base controls are found too.
      FieldInfo[] flds = obj.GetType().GetFields(BindingFlags.Public |
                                                 BindingFlags.Static |
                                                 BindingFlags.FlattenHierarchy);
      List<DependencyProperty> dps = new List<DependencyProperty>();
      foreach (FieldInfo fi in flds)
      {
        if (fi.FieldType == typeof(DependencyProperty))
        {
          dps.Add((DependencyProperty)fi.GetValue(null));
        }
      }

      // Cycle through available dependency properties . . . 
      foreach (DependencyProperty dp in dps)
      {
        // . . . to find which ones are data-bound.
        if (BindingOperations.IsDataBound(obj, dp))
        {
          Binding b = BindingOperations.GetBinding(obj, dp);
          // GetBinding returns null when the binding is not a plain Binding, such as a
          // multi-binding, so those are skipped.
          if (b != null)
          {
            // Cycle through the binding's ValidationRule instances.
            foreach (ValidationRule vr in b.ValidationRules)
            {
              // Set the rule's property of the same name to the new Min or Max value.
              foreach (PropertyInfo pi in vr.GetType().GetProperties())
              {
                if (pi.Name.Equals(e.Property.Name))
                {
                  // Only bindings present when Min or Max changes are updated; a binding added
                  // afterwards keeps its rule's own values.
                  pi.SetValue(vr, e.NewValue, null);
                }
              }
            }
          }
        }
      }
    }
  }
}

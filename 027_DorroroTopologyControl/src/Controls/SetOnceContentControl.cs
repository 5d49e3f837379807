/*
 * A content control whose SetOnceTemplate property, when given a non-null template, copies it into
 * the control's Template. Setting SetOnceTemplate back to null leaves the current Template in
 * place.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.TopologyControl.Controls
{
  public class SetOnceContentControl:ContentControl
  {
      public static readonly DependencyProperty SetOnceTemplateProperty = DependencyProperty.Register(
          "SetOnceTemplate", typeof(ControlTemplate), typeof(SetOnceContentControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SetOnceTemplateChanged)));

      public ControlTemplate SetOnceTemplate
      {
          get
          {
              return (ControlTemplate)GetValue(SetOnceTemplateProperty);
          }
          set
          {
              SetValue(SetOnceTemplateProperty, value);
          }
      }

      protected static void SetOnceTemplateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
      {
          var setter = obj as SetOnceContentControl;
          if (setter != null)
          {
              // A null new value is replaced by the current Template, which the next check then
              // treats as no change.
              var controlTemplate = (((ControlTemplate)e.NewValue) == null) ? setter.Template : ((ControlTemplate)e.NewValue);
              // Assigns only a new, non-null template. When the new value is null and Template is
              // also null, controlTemplate is null and nothing is set.
              if (controlTemplate != setter.Template && controlTemplate != null)
              {
                  setter.Template = controlTemplate;
              }

          }
      }
  }    
}

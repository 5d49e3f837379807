/*
 * Switches the WPF resources of an application or a content control by loading a Theme.xaml
 * resource dictionary from a folder named after the theme in the Dorroro.Gui.Common assembly.
 * Setting the attached Theme property on a ContentControl fires the change callback, which calls
 * the ContentControl extension. The Application extension is called directly. Both extensions use
 * the same loader and replace every merged dictionary with the loaded one.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Gui.Common
{
    public static class ThemeManager
    {
        /// <summary>
        /// The default is the empty string, which the change callback treats as no theme.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached(
                "Theme",
                typeof(string),
                typeof(ThemeManager),
                new FrameworkPropertyMetadata(string.Empty, OnThemeChanged));

        public static string GetTheme(DependencyObject d)
        {
            return (string)d.GetValue(ThemeProperty);
        }

        public static void SetTheme(DependencyObject d, string value)
        {
            d.SetValue(ThemeProperty, value);
        }

        private static void OnThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var theme = e.NewValue as string;
            // A null value passes this check and reaches ApplyTheme, where the loader returns null
            // and nothing changes.
            if (theme == string.Empty)
            {
                return;
            }

            // Elements that are not content controls keep the value but get no resources.
            var cc = d as ContentControl;
            if (cc != null)
            {
                cc.ApplyTheme(theme);
            }
        }

        public static ResourceDictionary GetThemeResourceDictionary(string theme)
        {
            ResourceDictionary rd = null;
            if (theme != null)
            {
                // Loads the assembly named in the URI before the component lookup.
                Assembly.Load("Dorroro.Gui.Common");
                // For "DorroroBlue" this loads
                // /Dorroro.Gui.Common;component/DorroroBlue/Theme.xaml.
                rd = Application.LoadComponent(new Uri(string.Format("/Dorroro.Gui.Common;component/{0}/Theme.xaml", theme), UriKind.Relative)) as ResourceDictionary;
            }
            return rd;
        }

        public static string[] GetThemes()
        {
            return new[] { "DorroroBlue" };
        }

        public static void ApplyTheme(this Application app, string theme)
        {
            var rd = GetThemeResourceDictionary(theme);
            if (rd != null)
            {
                // Clearing first removes any dictionary merged earlier, so only one theme is
                // active.
                app.Resources.MergedDictionaries.Clear();
                app.Resources.MergedDictionaries.Add(rd);
            }
        }

        public static void ApplyTheme(this ContentControl control, string theme)
        {
            var rd = GetThemeResourceDictionary(theme);
            if (rd != null)
            {
                control.Resources.MergedDictionaries.Clear();
                control.Resources.MergedDictionaries.Add(rd);
            }
        }
   }
}

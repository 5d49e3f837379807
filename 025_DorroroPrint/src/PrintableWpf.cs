/*
 * User control whose DelayedRender event is raised on demand, with the given element as sender and
 * null arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Print
{
    public class PrintableWpf : UserControl
    {
        public event EventHandler DelayedRender;

        public void OnDelayedRender(UIElement element)
        {
            var handler = DelayedRender;
            handler?.Invoke(element, null);
        }
    }
}

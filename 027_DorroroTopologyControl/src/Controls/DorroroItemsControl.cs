/*
 * Makes every item, even a UI element, get a generated container.
 */
using System.Windows.Controls;

namespace Dorroro.TopologyControl.Controls
{
  public class DorroroItemsControl : ItemsControl
  {
      protected override bool IsItemItsOwnContainerOverride(object item)
      {
          return false;
      }
  }
}

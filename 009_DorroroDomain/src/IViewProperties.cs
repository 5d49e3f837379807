/*
 * Tree view state for one item: expansion at up to three levels and selection.
 */
namespace Dorroro.Domain
{
    public interface IViewProperties
    {
        bool IsExpanded { get; set; }

        bool IsExpandedLvl1 { get; set; }

        bool IsExpandedLvl2 { get; set; }

        bool IsSelected { get; set; }
    }
}

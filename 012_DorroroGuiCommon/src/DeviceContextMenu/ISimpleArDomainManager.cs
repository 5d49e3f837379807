/*
 * Returns the IO system name highlighted for the given context-menu kind.
 */
namespace Dorroro.Gui.Common.DeviceContextMenu
{
    public interface ISimpleArDomainManager
    {
        string GetHighlightedIoSystemName(ContextMenuType menuType);
    }
}

/*
 * Holds one selectable report section: whether to add it, whether it is enabled, and a tooltip for
 * the disabled case. AutomationId starts null.
 */
namespace Sinetplan.Domain.ReportObjects
{
    public class ReportSection
    {
        public ReportSection()
        {
            Name = string.Empty;
            DisabledTooltip = string.Empty;
        }

        public string AutomationId { get; set; }

        public string Name { get; set; }

        public bool AddToReport { get; set; }

        public bool IsEnabled { get; set; }

        public string DisabledTooltip { get; set; }
    }
}

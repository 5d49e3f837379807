/*
 * Provides the navigation bar command that opens the comparison module. Each invocation records a
 * usage statistic under a fixed key, then publishes NavigateToComparisonEvent with a null payload.
 * The actual navigation is left to whichever subscriber handles that event.
 */
using System.Windows.Input;
using Prism.Events;
using Dorroro.Common.Events.Navigation.Comparison;
using Dorroro.Common.Interfaces;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    public class ComparisonNavigationButtonViewModel : ViewModelBase
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IStatisticsManager statisticsManager;
        private RelayCommand showComparisonModuleView;

        public ComparisonNavigationButtonViewModel(IEventAggregator eventAggregator, IStatisticsManager statisticsManager)
        {
            this.eventAggregator = eventAggregator;
            this.statisticsManager = statisticsManager;
        }


        public ICommand ShowComparisonModuleView
        {
            get
            {
                // Built on first access and reused for every later get.
                showComparisonModuleView = showComparisonModuleView ?? new RelayCommand(p => ShowComparisonModule());
                return showComparisonModuleView;
            }
        }

        private void ShowComparisonModule()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_NavigationBar_Comparison");
            eventAggregator.GetEvent<NavigateToComparisonEvent>().Publish(null);
        }
    }
}

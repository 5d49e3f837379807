using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using Dorroro.TopologyControl.CustomGraph;
using Velteza.UI.Common.Extensions;

namespace Dorroro.Gui.Modules.ConfigurationModule.Converters
{
    public class PossibleMatchesConverter : IMultiValueConverter
    {
        /// <summary>
        /// Every match button is treated as this fixed width, so a line holds width / 30 buttons.
        /// </summary>
        private const int buttonWidth = 30;

        /// <summary>
        /// values holds, in order: the matches, the width, the chosen line index and the paging
        /// state. An unset entry falls back to an empty list, zero, zero or a new state object.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var allPossibleMatches = (values[0].HasSetValue()
                ? (ObservableCollection<DorroroVertex>)values[0]
                : new ObservableCollection<DorroroVertex>());
            double availableWidth = values[1].HasSetValue() ? (double)values[1] : 0;
            // The fixed 80 and 280 parts of the line are taken off first. Any width below 390
            // leaves no room, and then nothing is shown.
            var minusWidth = 80;
            var autoWidth = 280;
            availableWidth = availableWidth - minusWidth - autoWidth;
            var lastChosenLineIndex = values[2].HasSetValue() ? (int)values[2] : 0;
            var matchesParameters = values[3].HasSetValue() ? (MatchesParameters)values[3] : new MatchesParameters();
            var visibleMatches = new ObservableCollection<DorroroVertex>();
            bool increase = false;
            bool willReset = false;

            //Check if the chosen line has changed since the last calculation
            if (matchesParameters != null)
            {
                // The line index is compared with the stored one to get the paging direction. A
                // larger index pages forward, a smaller one pages back, and an equal one keeps the
                // current page.
                if (lastChosenLineIndex < matchesParameters.LastChosenLineIndex)
                {
                    matchesParameters.LastChosenLineIndex = lastChosenLineIndex;
                    willReset = true;
                }
                else if (lastChosenLineIndex > matchesParameters.LastChosenLineIndex)
                {
                    matchesParameters.LastChosenLineIndex = lastChosenLineIndex;
                    willReset = true;
                    increase = true;
                }

                if (willReset)
                {
                    //Start from the first possible match
                    visibleMatches = GetVisibleMatches(availableWidth, increase, allPossibleMatches, matchesParameters);
                }
                else
                {
                    //Display as much matches as are set visible in last calculation and some more if available
                    AddAdditionalVisibleMatches(availableWidth, allPossibleMatches, visibleMatches, matchesParameters);
                }

                //calculate the parameters for the navigation buttons
                CalculateMatchesParameters(availableWidth, allPossibleMatches, visibleMatches, matchesParameters);
            }

            return visibleMatches;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Add matches until the line is filled
        /// </summary>
        /// <param name="availableWidth"></param>
        /// <param name="possibleMatches"></param>
        /// <param name="visibleMatches"></param>
        /// <param name="matchesParameters"></param>
        private void AddAdditionalVisibleMatches(double availableWidth,
            ObservableCollection<DorroroVertex> possibleMatches,
            ObservableCollection<DorroroVertex> visibleMatches, MatchesParameters matchesParameters)
        {
            int i = 0;
            double currentWidth = 0;

            //startindex
            i = matchesParameters.LastStartIndex;

            // A button is added only while more than 30 units remain. For example, a width of 100
            // fits 3 buttons, because after 90 only 10 remain.
            while ((availableWidth - currentWidth) > buttonWidth && possibleMatches.Count > i)
            {
                visibleMatches.Add(possibleMatches[i]);
                currentWidth = currentWidth + buttonWidth;
                i = i + 1;
            }
            //endindex
            matchesParameters.LastEndIndex = i = i - 1;
        }

        /// <summary>
        /// Lists are 1-based. Example: 10 matches with 3 per line give ListCount 4. A
        /// LastStartIndex of 3 gives CurrentList ceil(3/3)+1 = 2, PreviousList 1 and NextList 3.
        /// </summary>
        private void CalculateMatchesParameters(double availableWidth,
            ObservableCollection<DorroroVertex> possibleMatches,
            ObservableCollection<DorroroVertex> visibleMatches, MatchesParameters matchesParameters)
        {
            //Check if control extends the available space
            if (visibleMatches.Count < possibleMatches.Count)
            {
                // Buttons appear only when some matches do not fit on the line.
                matchesParameters.IsButtonAvailable = true;

                //calculate available amount of buttons
                double possibleMatchListCount = Math.Max(1, (int)(availableWidth / buttonWidth));

                matchesParameters.ListCount = (int)Math.Ceiling(possibleMatches.Count / possibleMatchListCount);

                matchesParameters.CurrentList = (int)Math.Ceiling((matchesParameters.LastStartIndex) / possibleMatchListCount) + 1;

                matchesParameters.PreviousList = Math.Max(matchesParameters.CurrentList - 1, 1);

                // ListCount is raised to at least CurrentList, so NextList never falls below the
                // current list.
                matchesParameters.ListCount = Math.Max(matchesParameters.ListCount, matchesParameters.CurrentList);

                matchesParameters.NextList = Math.Min(matchesParameters.CurrentList + 1, matchesParameters.ListCount);
            }
            else
            {
                matchesParameters.IsButtonAvailable = false;
            }
        }

        /// <summary>
        /// Returns a list of menu items that match the currently chosen type.
        /// If necessary, the starting and ending index for the navigation is increased.
        /// </summary>
        /// <param name="availableWidth">The width of the control</param>
        /// <param name="increase">If index has changed because the user wants new matches by using the navigation buttons</param>
        /// <param name="possibleMatches"></param>
        /// <param name="matchesParameters"></param>
        /// <returns></returns>
        private ObservableCollection<DorroroVertex> GetVisibleMatches(double availableWidth, bool increase, ObservableCollection<DorroroVertex> possibleMatches, MatchesParameters matchesParameters)
        {
            // Walks forward one page at a time from match 0 and returns the first page that
            // qualifies. The pages cut here are the same as those AddAdditionalVisibleMatches
            // produces.
            int i = 0;
            double currentWidth = 0;
            var isSearchingVisibleMatches = false;
            var matchesIndex = 0;
            var matchingDevices = new ObservableCollection<DorroroVertex>();

            //Find optimal amount of buttons
            while (!isSearchingVisibleMatches && ((availableWidth - currentWidth) > buttonWidth && possibleMatches.Count > matchesIndex))
            {
                matchingDevices.Clear();

                //Fill visible matches until the UI element is filled
                while ((availableWidth - currentWidth) > buttonWidth && possibleMatches.Count > matchesIndex)
                {
                    matchingDevices.Add(possibleMatches[matchesIndex]);
                    currentWidth = currentWidth + buttonWidth;
                    matchesIndex = matchesIndex + 1;
                }

                //If matches have changed onto an other list
                if (increase)
                {
                    //increase index when new possiblematches
                    if (matchesIndex > matchesParameters.LastEndIndex + 1 || possibleMatches.Count <= matchesIndex)
                    {
                        //Startindex
                        matchesParameters.LastStartIndex = matchesIndex - matchingDevices.Count;
                        matchesParameters.LastEndIndex = matchesIndex - 1;
                        isSearchingVisibleMatches = true;
                    }
                }
                else if (matchesIndex > matchesParameters.LastStartIndex - 1)
                {
                    matchesParameters.LastStartIndex = matchesIndex - matchingDevices.Count;
                    matchesParameters.LastEndIndex = matchesIndex - 1;
                    isSearchingVisibleMatches = true;
                }
                // The width is reset so the next page starts on an empty line.
                currentWidth = 0;
                i++;
            }
            return matchingDevices;
        }
    }
}

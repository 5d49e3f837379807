using Dorroro.TopologyControl.CustomGraph;
using Velteza.Common.ViewModels;

namespace Dorroro.Gui.Modules.ConfigurationModule.Converters
{
    /// <summary>
    /// Paging state shared between the converter and the view. The converter writes it on every
    /// Convert call, and the view binds the list numbers and the button flag.
    /// </summary>
    public class MatchesParameters : ViewModelBase
    {
        public MatchesParameters()
        {
            // Starting from the reset state means the first Convert call sees a chosen line of 0
            // and no earlier page.
            Reset();
        }

        /// <summary>
        /// Index of the last selected line of the selectionControl
        /// </summary>
        public int LastChosenLineIndex { get; set; }

        /// <summary>
        /// Index of the first of the displayed possibleMatches the last time the values were calculated
        /// </summary>
        public int LastStartIndex { get; set; }

        /// <summary>
        /// Index of the last of the displayed possibleMatches the last time the values were calculated
        /// </summary>
        public int LastEndIndex { get; set; }

        private int previousList;
        /// <summary>
        /// The index of the list to the left of the current list
        /// </summary>
        public int PreviousList
        {
            get { return previousList; }
            set
            {
                previousList = value;
                OnPropertyChanged("PreviousList");
            }
        }

        private int nextList;
        /// <summary>
        /// The index of the list to the right of the current list
        /// </summary>
        public int NextList
        {
            get { return nextList; }
            set
            {
                nextList = value;
                OnPropertyChanged("NextList");
            }
        }

        private int listCount;
        /// <summary>
        /// The count of all lists
        /// </summary>
        public int ListCount
        {
            get { return listCount; }
            set
            {
                listCount = value;
                OnPropertyChanged("ListCount");
            }
        }

        private int currentList;
        /// <summary>
        /// The index of the current list (the one that is currently displayed
        /// </summary>
        public int CurrentList
        {
            get { return currentList; }
            set
            {
                currentList = value;
                OnPropertyChanged("CurrentList");
            }
        }

        private bool isButtonAvailable;
        /// <summary>
        /// If the buttons to move through the lists are available or not
        /// </summary>
        public bool IsButtonAvailable
        {
            get { return isButtonAvailable; }
            set
            {
                isButtonAvailable = value;
                OnPropertyChanged("IsButtonAvailable");
            }
        }

        /// <summary>
        /// Resets the indexes and counts to zero and hides the paging buttons. CurrentList is left
        /// unchanged.
        /// </summary>
        public void Reset()
        {
            LastEndIndex = 0;
            LastChosenLineIndex = 0;
            LastStartIndex = 0;
            PreviousList = 0;
            NextList = 0;
            ListCount = 0;
            IsButtonAvailable = false;
        }
    }
}

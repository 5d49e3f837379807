/*
 * Describes one entry of the zoom container: the content object it shows, its category, and two
 * flags that raise change notifications when set. The container view model identifies entries by
 * their DataContext reference, and the control sets IsMouseOverDragging while a drag hovers the
 * entry.
 */
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop.ModuleTemplates.ModuleZoomContainer
{
    public class ZoomContainerModel : ViewModelBase
    {
        #region Fields

        private bool isLeftMove;
        private bool isMouseOverDragging;
        #endregion

        #region Constructors

        public ZoomContainerModel()
        {
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Compared by reference when adding and removing, so two models with the same DataContext
        /// count as one entry.
        /// </summary>
        public object DataContext { get; set; }

        public IoCheckerModuleCategory Category { get; set; }

        public bool IsLeftMove
        {
            get
            {
                return isLeftMove;
            }
            set
            {
                isLeftMove = value;
                OnPropertyChanged("IsLeftMove");
            }
        }
        public bool IsMouseOverDragging
        {
            get
            {
                return isMouseOverDragging;
            }
            set
            {
                isMouseOverDragging = value;
                OnPropertyChanged("IsMouseOverDragging");
            }
        }

        #endregion
    }
}

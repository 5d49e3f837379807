/*
 * Holds the state of an IO check and the flags the view binds to, and decides when forcing and
 * monitoring controls may be used. AreControlsAvailable is derived: it is true only while State is
 * IOChecking and IsAREstablished is true, so State and IsAREstablished both raise it when they
 * change. Leaving the IOChecking state clears IsIOCheckEnabled, which RequestConfirmation sets
 * again when the user confirms the warning dialog.
 */
using Dorroro.Gui.Common.Services;
using Velteza.UI.Common.Services;
using System.Windows;
using Dorroro.Gui.Common.ViewModels;
using ModulesInterop.Properties;
using System.Windows.Threading;

namespace ModulesInterop
{
    /// <summary>
    /// Manages the io checker state
    /// </summary>
    public class IoCheckerStateManager : ViewModelBase, IIoCheckerStateManager
    {
        #region fields
        private IMessageBoxService messageBoxService;
        private Dispatcher dispatcher;
        private IOCheckState state;
        private bool useFailSafe;
        private bool isFailSafe;
        private bool isControlEnabled;
        private bool isRunning;
        private bool isAREstablished;
        private bool areControlsAvailable;
        private bool isIOCheckEnabled;
        private bool isApi;
        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the IoCheckerStateManager class.
        /// </summary>
        /// <param name="messageBoxService"></param>
        public IoCheckerStateManager(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
            dispatcher = Dispatcher.CurrentDispatcher;
            // Controls start enabled; the other flags start false.
            IsControlEnabled = true;
        }

        #endregion

        #region properties
        public IOCheckState State
        {
            get { return state; }
            set
            {
                // Only a real change acts, so setting the same state again neither clears
                // IsIOCheckEnabled nor raises notifications.
                if (state != value)
                {
                    state = value;
                    // Any state other than IOChecking turns the enable flag off, so it has to be
                    // set again, as RequestConfirmation does on OK.
                    if (state != IOCheckState.IOChecking)
                    {
                        IsIOCheckEnabled = false;
                    }
                    OnPropertyChanged("State");
                    // AreControlsAvailable depends on State, so it is announced with it.
                    OnPropertyChanged("AreControlsAvailable");
                }
            }
        }

        public bool IsControlEnabled
        {
            get { return isControlEnabled; }
            set
            {
                isControlEnabled = value;
                OnPropertyChanged("IsControlEnabled");
            }
        }

        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        public bool IsAREstablished
        {
            get { return isAREstablished; }
            set
            {
                //Uključivanje Io check-a samo za state-ove stabilnog rada
                if (state != IOCheckState.IOChecking && value)
                    IsIOCheckEnabled = false;
                else
                {
                    // True is stored only while State is IOChecking; outside it a true value is
                    // dropped and IsIOCheckEnabled is cleared instead, while false is accepted in
                    // any state. Example: with State not IOChecking, setting true leaves
                    // IsAREstablished false and raises nothing for it.
                    if (isAREstablished != value)
                    {
                        isAREstablished = value;
                        OnPropertyChanged("IsAREstablished");
                        OnPropertyChanged("AreControlsAvailable");
                    }
                }
            }
        }

        public bool AreControlsAvailable
        {
            get 
            { 
                // Recomputed on every read; the field only holds the last result.
                areControlsAvailable = false;
                if(state == IOCheckState.IOChecking && IsAREstablished)
                    areControlsAvailable = true;
                return areControlsAvailable; 
            }
        }

        public bool IsIOCheckEnabled
        {
            get { return isIOCheckEnabled; }
            set 
            { 
                isIOCheckEnabled = value;
                OnPropertyChanged("IsIOCheckEnabled");
            }
        }

        public bool IsApi
        {
            get { return isApi; }
            set 
            { 
                isApi = value;
                OnPropertyChanged("IsApi");
            }
        }

        /// <summary>
        /// The IO test takes the fail-safe modules in (and so assigns their F-addresses).
        /// </summary>
        public bool UseFailSafe
        {
            get { return useFailSafe; }
            set
            {
                useFailSafe = value;
                OnPropertyChanged("UseFailSafe");
            }
        }

        /// <summary>
        /// The device under test holds fail-safe modules.
        /// </summary>
        public bool IsFailSafe
        {
            get { return isFailSafe; }
            set
            {
                isFailSafe = value;
                OnPropertyChanged("IsFailSafe");
            }
        }

        #endregion
        #region methods
        public bool RequestConfirmation()
        {
            // With IsApi set no dialog is shown: the method returns false and IsIOCheckEnabled
            // keeps its value. Otherwise OK on the warning sets the flag and returns true, and any
            // other answer returns false without touching it.
            bool result = false;
            //Ostaviti mogućnost aktiviranje preko API-ja bez confirm dijaloga
            if (!IsApi)
                if (messageBoxService.ShowConfirmation(
                    Resources.Msg_ModuleInterop_IoCheckerStateManager_ForceAndMonitorValuesTitle,
                    Resources.Msg_ModuleInterop_IoCheckerStateManager_ForceAndMonitorValuesMsg,
                    Resources.Msg_ModuleInterop_IoCheckerStateManager_Continue,
                    Resources.Msg_ModuleInterop_IoCheckerStateManager_Cancel,
                    MessageBoxImage.Warning) == MessageBoxResult.OK)
                {
                    IsIOCheckEnabled = true;
                    result = true;
                }
                else
                    result = false;
            return result;
        }
        #endregion
    }    
}

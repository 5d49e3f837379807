/*
 * Holds the IO check's current IOCheckState together with its running, control, AR, API and
 * fail-safe flags, and raises PropertyChanged. AreControlsAvailable is read-only, so its value
 * comes from the implementer, and RequestConfirmation returns a yes-or-no answer.
 */
using System.ComponentModel;


namespace ModulesInterop
{
    public interface IIoCheckerStateManager : INotifyPropertyChanged
    {
        #region PROPERTIES
        IOCheckState State { get; set; }
        bool IsControlEnabled { get; set; }
        bool IsRunning { get; set; }
        bool IsAREstablished { get; set; }
        bool AreControlsAvailable { get; }
        bool IsIOCheckEnabled { get; set; }
        bool IsApi { get; set; }
        bool UseFailSafe { get; set; }
        bool IsFailSafe { get; set; }

        #endregion

        bool RequestConfirmation();
    }
}

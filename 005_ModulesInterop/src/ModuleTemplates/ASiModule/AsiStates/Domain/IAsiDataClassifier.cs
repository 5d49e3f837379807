/*
 * Chain-link contract that maps a data byte to an IAsiState, with RegisterNextState linking the
 * next classifier.
 */
namespace ModulesInterop.ModuleTemplates.ASiModule.AsiStates.Domain
{
    public interface IAsiDataClassifier
    {
        bool IsValid(byte data);
        IAsiState HandleData(byte data);
        IAsiState GetNextState(byte data);
        IAsiDataClassifier RegisterNextState(IAsiDataClassifier nextState);
    }
}

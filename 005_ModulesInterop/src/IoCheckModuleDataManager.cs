/*
 * Declares an empty public class with no members or behavior.
 */
namespace ModulesInterop
{
    public class IoCheckModuleDataManager
    {
    }
}

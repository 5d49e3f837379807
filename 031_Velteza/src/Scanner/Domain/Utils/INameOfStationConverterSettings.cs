namespace Velteza.Scanner.Domain.Utils
{
    /// <summary>
    /// Supplies the messages <see cref="NameOfStationConverter"/> reports when a name is too long.
    /// Each message takes the offending label or name as {0}.
    /// </summary>
    public interface INameOfStationConverterSettings
    {
        string GetNameOfStationLabelTooLongMessage();

        string GetNameOfStationTooLongMessage();
    }
}

namespace Dorroro.Domain
{
    /// <summary>
    /// PE AM Structure
    /// </summary>
    public enum PeAmStructure : byte
    {
        /// <summary>
        /// Level oriented
        /// </summary>
        LevelStructure = 1,

        /// <summary>
        /// Slot oriented
        /// </summary>
        SlotStructure = 2
    }
}

/*
 * Carries the path of a topology file to load, with whether to add it to the recent list and
 * whether to update from GSDML; the one-argument constructor leaves both flags false.
 */
namespace Dorroro.Common.Snapshots
{
    public class LoadTopologyFromFileArgs
    {
        public LoadTopologyFromFileArgs(string filePath) => FilePath = filePath;

        public LoadTopologyFromFileArgs(string filePath, bool saveToRecent, bool updateFromGsdml = true)
            : this(filePath)
        {
            SaveToRecent = saveToRecent;
            UpdateFromGsdml = updateFromGsdml;
        }

        public string FilePath { get; private set; }

        public bool SaveToRecent { get; private set; }

        public bool UpdateFromGsdml { get; private set; }
    }
}

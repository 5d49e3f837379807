/*
 * Prism event whose arguments carry a cancellation flag, two further status flags and an optional
 * full path.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class PrintTopologyCancelledEvent : PubSubEvent<PrintTopologyCancelledEventArgs>
    {
    }

    public class PrintTopologyCancelledEventArgs
    {
        public PrintTopologyCancelledEventArgs(bool isCancelled)
        {
            IsCancelled = isCancelled;
            IsNotEnoughSpace = false;
        }

        /// <summary>
        /// Every overload chains to the one-flag constructor, which forces IsNotEnoughSpace to
        /// false. Any flag not passed stays false, and FullPath stays null unless given.
        /// </summary>
        public PrintTopologyCancelledEventArgs(bool isCancelled, bool isNotEnoughSpace) : this(isCancelled)
        {
            IsNotEnoughSpace = isNotEnoughSpace;
        }

        public PrintTopologyCancelledEventArgs(bool isCancelled, bool isNotEnoughSpace, bool isUsedByAnotherProcess) : this(isCancelled)
        {
            IsNotEnoughSpace = isNotEnoughSpace;
            IsUsedByAnotherProcess = isUsedByAnotherProcess;
        }

        /// <summary>
        /// Example: (true, path) yields IsCancelled true, IsNotEnoughSpace and
        /// IsUsedByAnotherProcess false, and FullPath equal to path.
        /// </summary>
        public PrintTopologyCancelledEventArgs(bool isCancelled, string fullPath) : this(isCancelled)
        {
            FullPath = fullPath;
        }

        public bool IsNotEnoughSpace { get; private set; }
        public bool IsUsedByAnotherProcess { get; private set; }
        public bool IsCancelled { get; private set; }
        public string FullPath { get; private set; }
    }
}

namespace Dorroro.IoCheckerApplication
{
    using System;

    /// <summary>
    /// Enumerates all alarm types.
    /// </summary>
    public enum AlarmTypes
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Diagnosis
        /// </summary>
        Diagnosis = 1,

        /// <summary>
        /// Process
        /// </summary>
        Process = 2,

        /// <summary>
        /// Pulling
        /// </summary>
        Pull = 3,

        /// <summary>
        /// plugging
        /// </summary>
        Plug = 4,

        /// <summary>
        /// Status
        /// </summary>
        Status = 5,

        /// <summary>
        /// Software update
        /// </summary>
        Update = 6,

        /// <summary>
        /// Media redundancy
        /// </summary>
        MediaRedundancy = 7,

        /// <summary>
        /// Supervisor
        /// </summary>
        Supervisor = 8,

        /// <summary>
        /// Relesed
        /// </summary>
        Released = 9,

        /// <summary>
        /// Wrong plug
        /// </summary>
        WrongPlug = 10,

        /// <summary>
        /// Return of submodule
        /// </summary>
        ReturnOfSubmodule = 11,

        /// <summary>
        /// Diagnosis disappears
        /// </summary>
        DiagnosisDisappears = 12,

        /// <summary>
        /// Multicast mismatch
        /// </summary>
        MulticastMismatch = 13,

        /// <summary>
        /// Port data change
        /// </summary>
        PortDataChange = 14,

        /// <summary>
        /// Sync data changed
        /// </summary>
        SyncDataChanged = 15,

        /// <summary>
        /// Isochronous problem
        /// </summary>
        IsochronousProblem = 16,

        /// <summary>
        /// Network component problem
        /// </summary>
        NetworkComponentProblem = 17,

        /// <summary>
        /// Time data changed
        /// </summary>
        TimeDataChanged = 18,

        /// <summary>
        /// Frame problem
        /// </summary>
        FrameProblem = 19,

        /// <summary>
        /// Mrpd problem
        /// </summary>
        MrpdProblem = 20,

        /// <summary>
        /// System redundancy
        /// </summary>
        SystemRedundancy = 21,

        /// <summary>
        /// Interface mismatch
        /// </summary>
        InterfaceMismatch = 22,

        /// <summary>
        /// Retrieval notification
        /// </summary>
        RetrievalNotification = 30,

        /// <summary>
        /// Module pulled
        /// </summary>
        PullModule = 31
    }

    /// <summary>
    /// Represents the alarm log entry
    /// </summary>
    public interface IAlarmLogEntry
    {
        /// <summary>
        /// Gets the AlarmTime
        /// </summary>
        DateTime TimeStamp { get; }

        /// <summary>
        /// Gets the alarm Description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the slot number
        /// </summary>
        int SlotNumber { get; }

        /// <summary>
        /// Gets the channel number
        /// </summary>
        int ChannelNumber { get; }

        /// <summary>
        /// Gets the AlarmType
        /// </summary>
        int Type { get; }

        /// <summary>
        /// Gets the AlarmCategorie
        /// </summary>
        int Category { get; }
    }
}

namespace Sinetplan.Domain.Common
{
    /// <summary>
    /// Property names shared by the switch description classes for change and error
    /// notifications; constants, so they also serve as case labels.
    /// </summary>
    public static class PropertyNameOf
    {
        /// <summary>
        /// nameof makes each value its own constant's name, so it must match the property it stands
        /// for. Because these are constants, callers compiled against them keep the old value until
        /// rebuilt.
        /// </summary>
        public const string HasUserSpecifiedRate = nameof(HasUserSpecifiedRate);

        public const string Id = nameof(Id);

        public const string IsActivated = nameof(IsActivated);

        public const string IsBusAdapter = nameof(IsBusAdapter);

        public const string IsExpanded = nameof(IsExpanded);

        public const string IsExpandedLvl1 = nameof(IsExpandedLvl1);

        public const string IsExpandedLvl2 = nameof(IsExpandedLvl2);

        public const string IsSelected = nameof(IsSelected);

        public const string Latency = nameof(Latency);

        public const string Name = nameof(Name);

        public const string PortId = nameof(PortId);

        public const string PortType = nameof(PortType);

        public const string Priorities = nameof(Priorities);

        public const string QueueId = nameof(QueueId);

        public const string QueueMemory = nameof(QueueMemory);

        public const string QueueMemoryStrategy = nameof(QueueMemoryStrategy);

        public const string Scheduler = nameof(Scheduler);

        public const string SchedulerPriority = nameof(SchedulerPriority);

        public const string SupportedRates = nameof(SupportedRates);

        public const string SupportedRatesParsed = nameof(SupportedRatesParsed);

        public const string UserSpecifiedRate = nameof(UserSpecifiedRate);

        public const string XId = nameof(XId);
    }
}

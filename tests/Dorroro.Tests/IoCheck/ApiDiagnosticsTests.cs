using System;
using Dorroro.Domain;
using Dorroro.IoCheckerApplication;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Factories;
using Xunit;

namespace Dorroro.Tests.IoCheck
{
    public class ApiDiagnosticsTests
    {
        /// <summary>
        /// One handler serves both request kinds; the type of the request parameters decides the
        /// conversion.
        /// </summary>
        private readonly IApiDiagnosticsHandler handler = new ApiDiagnosticsHandlerFactory().Create();

        [Fact]
        public void AlarmLogEntriesBecomeAlarmsOfTheWholeSubmodule()
        {
            // Subslot 1 is given, yet the result carries ChannelId 0, since an alarm is reported
            // for the whole submodule.
            var alarm = new Alarm(new AlarmInfo { AlarmType = 3, AlarmPriority = 1, SlotNumber = 4, SubslotNumber = 1 });
            var entry = new AlarmLogEntry(alarm, new AlarmDescription(3, "Pull"));

            var result = handler.ConvertToApiDiagnostics(new AlarmDiagnosticsRequestParameters { AlarmLogEntry = entry });

            Assert.True(result.IsSuccess);
            Assert.True(result.Value.IsAlarm);
            Assert.Equal((ushort)4, result.Value.Slot);
            Assert.Equal((ushort)0, result.Value.ChannelId);
            Assert.Equal("Pull", result.Value.Description);
            Assert.Equal("3", result.Value.Code);
            // An alarm takes the time stamp of its log entry.
            Assert.Equal(entry.TimeStamp, result.Value.TimeStamp);
        }

        [Fact]
        public void DeviceDiagnosticEntriesKeepChannelTextsAndErrorType()
        {
            var time = new DateTime(2020, 5, 4, 3, 2, 1);
            // ChannelNumber 5 becomes ChannelId 5, ErrorText the description, HelpText the
            // details.
            var entry = new DiagnosticEntry { SlotNumber = 2, ChannelNumber = 5, ErrorType = 1, ErrorText = "Short circuit", HelpText = "Check wiring", TimeStamp = time };

            var result = handler.ConvertToApiDiagnostics(new DiagnosticsEntryRequestParameters { DiagnosticEntry = entry });

            Assert.True(result.IsSuccess);
            Assert.False(result.Value.IsAlarm);
            Assert.Equal((ushort)2, result.Value.Slot);
            Assert.Equal((ushort)5, result.Value.ChannelId);
            Assert.Equal("Short circuit", result.Value.Description);
            Assert.Equal("Check wiring", result.Value.Details);
            // Code is the error type as decimal text: ErrorType 1 gives "1".
            Assert.Equal("1", result.Value.Code);
            Assert.Equal(time, result.Value.TimeStamp);
        }

        [Fact]
        public void EmptyRequestsAreRefused()
        {
            // A request without an entry fails as a result instead of throwing.
            Assert.False(handler.ConvertToApiDiagnostics(new AlarmDiagnosticsRequestParameters()).IsSuccess);
            Assert.False(handler.ConvertToApiDiagnostics(new DiagnosticsEntryRequestParameters()).IsSuccess);
        }
    }
}

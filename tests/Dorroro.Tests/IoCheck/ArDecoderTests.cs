using Dorroro.Domain;
using Dorroro.IoCheckerApplication;
using Velteza.Services.Localization;
using Xunit;

namespace Dorroro.Tests.IoCheck
{
    public class ArDecoderTests
    {
        private readonly ArDecoder decoder = new ArDecoder(LanguageManager.Instance);

        [Fact]
        public void AbortAndOfflineStatesEndTheArOthersKeepIt()
        {
            Assert.False(decoder.IsArEstablished(new ArInfo { OperationCode = (int)OperationCode.ArAbortInd }));
            Assert.False(decoder.IsArEstablished(new ArInfo { OperationCode = (int)OperationCode.ArPreOfflineRsp }));
            Assert.False(decoder.IsArEstablished(new ArInfo { OperationCode = (int)OperationCode.ArOfflineInd }));
            Assert.True(decoder.IsArEstablished(new ArInfo { OperationCode = (int)OperationCode.ArInDataInd }));
            // An operation code with no enum member counts as established; only abort and offline
            // states end the AR.
            Assert.True(decoder.IsArEstablished(new ArInfo { OperationCode = 999 }));
        }

        [Fact]
        public void DataStatusIsGoodWhileBit3IsClear()
        {
            // 0x04 has bit 3 clear; 0x0C is 0x04 | 0x08, so bit 3 is set.
            Assert.True(decoder.GetDataStatus(new ArInfo { DataStatus = 0x04 }));
            Assert.False(decoder.GetDataStatus(new ArInfo { DataStatus = 0x0C }));
        }

        [Fact]
        public void DescriptionJoinsStateErrorAndReasonAsFarAsKnown()
        {
            var full = decoder.GetDescription(new ArInfo { OperationCode = (int)OperationCode.ArAbortInd, ErrorType = 1, Reason = 2 });
            // Reason 500 has no entry in ArAbortReasons, so only the state and the error text are
            // checked.
            var noReason = decoder.GetDescription(new ArInfo { OperationCode = (int)OperationCode.ArAbortInd, ErrorType = 1, Reason = 500 });
            // PrmUpdate shows as "Prm Update", and the unknown ErrorType 99 adds nothing to it.
            var noError = decoder.GetDescription(new ArInfo { OperationCode = (int)OperationCode.PrmUpdate, ErrorType = 99 });

            Assert.Equal(new[] { "ArAbortInd", decoder.ArErrorCodes[1], decoder.ArAbortReasons[2] }, full.Split('\n'));
            Assert.Contains("ArAbortInd", noReason);
            Assert.Contains(decoder.ArErrorCodes[1], noReason);
            Assert.Equal("Prm Update", noError);
            // All unknown operation codes share one description.
            Assert.Equal(decoder.GetDescription(new ArInfo { OperationCode = 999 }), decoder.GetDescription(new ArInfo { OperationCode = 998 }));
        }
    }
}

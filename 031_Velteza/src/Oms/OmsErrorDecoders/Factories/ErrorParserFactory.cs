namespace Velteza.Oms.OmsErrorDecoders.Factories
{
    using System.Text.RegularExpressions;

    using Velteza.Common.Base;
    using Velteza.Oms.OmsErrorDecoders.Domain;

    public class ErrorParserFactory
    {
        public IErrorDecoder Create()
        {
            return new ErrorParser();
        }

        /// <summary>
        /// Finds the stack's error name (enError_...) in the result's message.
        /// </summary>
        private class ErrorParser : IErrorDecoder
        {
            private static readonly Regex ErrorName = new Regex(@"enError_\w+");

            public Result<string> GetErrorResult(Result result)
            {
                // A successful result never matches. A failure yields the first enError_ name in
                // its message; with no such name, the failure keeps the whole message.
                var match = result.IsFailure ? ErrorName.Match(result.ErrorMessage ?? string.Empty) : Match.Empty;
                return match.Success ? Result.Ok(match.Value) : Result.Fail<string>(result.IsFailure ? result.ErrorMessage : "The result carries no error.");
            }
        }
    }
}

namespace Velteza.Oms.OmsErrorDecoders.Domain
{
    using Velteza.Common.Base;

    /// <summary>
    /// Tells which error of the OMS stack a failed result carries.
    /// </summary>
    public interface IErrorDecoder
    {
        /// <summary>
        /// The name of the stack's error (as "enError_PGPCMissingLicense"); a failure when the
        /// result carries none.
        /// </summary>
        Result<string> GetErrorResult(Result result);
    }
}

namespace Velteza.Common.Oms
{
    /// <summary>
    /// The answer to a CPU's request for legitimation: the password to log in with.
    /// </summary>
    public class OmsLegitimateActionResult
    {
        public OmsLegitimateActionResult(string password)
        {
            Password = password;
        }

        public string Password { get; }
    }
}

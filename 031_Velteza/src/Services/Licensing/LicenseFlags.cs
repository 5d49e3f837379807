using System;

namespace Velteza.Services.Licensing
{
    /// <summary>
    /// What a licence claim asks for.
    /// </summary>
    [Flags]
    public enum LicenseFlags
    {
        None = 0,

        /// <summary>
        /// Claim a trial licence when no full licence is there.
        /// </summary>
        TrialVersion = 1
    }
}

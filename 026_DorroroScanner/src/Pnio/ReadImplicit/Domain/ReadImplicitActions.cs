/*
 * Two settable callbacks that processors invoke with record parameters to send a normal or an
 * on-demand read-implicit request.
 */
using System;

using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Domain
{
    public class ReadImplicitActions : IReadImplicitActions
    {
        public Action<IScannerRecordParameters> SendReadImplicitRequest { get; set; }

        public Action<IScannerRecordParameters> SendOnDemandReadImplicitRequest { get; set; }
    }
}

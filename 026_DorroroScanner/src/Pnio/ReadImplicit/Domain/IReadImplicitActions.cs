/*
 * Holds settable callbacks that send a read-implicit request, regular or on-demand, built from
 * record parameters.
 */
namespace Dorroro.Scanner.Pnio.ReadImplicit.Domain {
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    public interface IReadImplicitActions {
        Action<IScannerRecordParameters> SendReadImplicitRequest { get; set; }
        Action<IScannerRecordParameters> SendOnDemandReadImplicitRequest { get; set; }
    }
}

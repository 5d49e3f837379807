namespace Velteza.Scanner.Domain.Interfaces
{
    public interface IScannerPeServiceRequestId
    {
    }
}

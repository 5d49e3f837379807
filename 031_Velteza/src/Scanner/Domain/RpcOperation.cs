namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The DCE-RPC operation of a request.
    /// </summary>
    public enum RpcOperation
    {
        Connect,
        Release,
        Read,
        Write,
        ReadImplicit,
        DceCOpReadImplicit,
        LookUp
    }
}

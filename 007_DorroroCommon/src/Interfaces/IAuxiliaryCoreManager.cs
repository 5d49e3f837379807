namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// The core's OMS and S7 scanners in one service; callers reach them through the scanner's
    /// auxiliary core manager interface of the same instance.
    /// </summary>
    public interface IAuxiliaryCoreManager
    {
    }
}

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// The AR state change an <see cref="Dorroro.Domain.ArInfo"/> reports (its OperationCode):
    /// indications of the controller and the responses to them.
    /// </summary>
    public enum OperationCode
    {
        ArAbortInd = 1,
        ArAbortRsp = 2,
        ArPreDataInd = 3,
        ArPreDataRsp = 4,
        ArPreOfflineInd = 5,
        ArPreOfflineRsp = 6,
        ArInDataInd = 7,
        ArInDataRsp = 8,
        ArOfflineInd = 9,
        ArOfflineRsp = 10,
        ArDataStatusInd = 11,
        ArDataStatusRsp = 12,
        PrmUpdate = 13,
        ArPrmBeginInd = 14,
        ArPrmBeginRsp = 15,
        ArPrmInDataInd = 16,
        ArPrmInDataRsp = 17,
    }
}

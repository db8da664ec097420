namespace SyriRen.PerformAdminAction
{
    /// <summary>
    /// Exit codes of PerformAdminAction.exe. The AC_EXITCODE_FAIL_ values are bits: one run may
    /// report several failed actions at once.
    /// </summary>
    public enum ExitCodes
    {
        Success = 0,
        AC_EXITCODE_SUCCEED = Success,
        GeneralFailure = 1,
        Canceled = 2,
        Error_ElevationRequired = 3,
        Error_CultureChange = 4,
        Error_RollBackSuccess = 5,
        AC_EXITCODE_NO_ADMIN = 6,
        AC_EXITCODE_FAIL_FOLDERPERMISSION = 0x10,
        AC_EXITCODE_FAIL_WINDOWSFIREWALL = 0x20,
        AC_EXITCODE_FAIL_IP_CONFIG = 0x40
    }
}

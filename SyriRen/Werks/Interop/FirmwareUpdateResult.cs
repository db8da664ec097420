namespace SyriRen.Werks.Interop
{
    /// <summary>
    /// The steps and outcomes of a camera firmware update, as the firmware update DLL reports them
    /// through CB_FirmwareUpdateResult; RESULT_NONE means no update has run.
    /// </summary>
    public enum FirmwareUpdateResult
    {
        RESULT_NONE = 0,
        RESULT_DATA_TRANSFER_IN_PROGRESS,
        RESULT_DATA_TRANSFER_OK,
        RESULT_DATA_TRANSFER_ERROR,
        RESULT_DATA_TRANSFER_TIMEOUT,
        RESULT_ONCHIP_CHECKSUM_OK,
        RESULT_ONCHIP_CHECKSUM_ERROR,
        RESULT_FLASH_IN_PROGRESS,
        RESULT_FLASH_SUCCESSFUL,
        RESULT_FLASH_WRITE_ERROR,
        RESULT_FLASH_WRITE_TIMEOUT,
        RESULT_FILE_ERROR,
        RESULT_IP_ERROR,
        RESULT_INSUFFICIENT_RAM,
        RESULT_ARM_FOR_UPDATE_ERROR,
        RESULT_NULL_UPNPSVCS_REF
    }
}

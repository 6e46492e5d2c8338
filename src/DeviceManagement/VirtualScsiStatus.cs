/*
 * Numeric virtual SCSI result codes, with zero for success and 1 through 3 for failures.
 */
namespace DeviceManagement
{
    public enum VirtualScsiStatus
    {
        VIRTUAL_SCSI_SUCCESS = 0,
        VIRTUAL_SCSI_ERROR_REBOOT_REQUIRED = 0x00000001,
        VIRTUAL_SCSI_INSUFFICIENT_RESOURCES = 0x00000002,
        VIRTUAL_SCSI_NOT_EXIST = 0x00000003
    }
}

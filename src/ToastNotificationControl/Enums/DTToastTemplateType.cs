/*
 * Defines eleven toast template kinds, covering send and receive progress, authorization and its
 * cancellation, task preparation, results, logs and browsing.
 */
namespace ToastNotificationControl.Enums
{
    public enum DTToastTemplateType
    {
        ProgressReceive,
        ProgressSend,
        Authorization,
        Info,
        TaskPreparation,
        ReceiveTaskResult,
        SendTaskResult,
        ReceiveTaskLog,
        SendTaskLog,
        CancelAuthorization,
        BeingBrowsed
    }
}

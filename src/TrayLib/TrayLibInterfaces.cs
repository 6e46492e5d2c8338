/*
 * Declares the COM contract shared with the tray host. It covers the toast template kinds, the
 * callback interface the host implements for user actions, and the toaster interface that this
 * library implements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TrayLib
{
    /// <summary>
    /// Members take implicit values 0 to 6 and cross the COM boundary as integers, so their order
    /// must not change.
    /// </summary>
    [TypeIdentifier("9741B3CE-BD5C-4389-B7AB-0305896DBC76", "TrayLib.DTToastTemplateType")]
    public enum DTToastTemplateType
    {
        ProgressReceive,
        ProgressSend,
        Authorization,
        Info,
        TaskPreparation,
        ReceiveTaskResult,
        SendTaskResult
    }

    /// <summary>
    /// TypeIdentifier with a GUID lets this local declaration count as the same type as the
    /// interface declared elsewhere with that GUID.
    /// </summary>
    [ComImport, Guid("729F81BA-3D66-4521-AE0A-11449558BB36"), TypeIdentifier]
    public interface INotificationActionHandler
    {
        [DispId(0x60020000)]
        void ShowInFolderByPath([In, MarshalAs(UnmanagedType.BStr)] string path);
        [DispId(0x60020001)]
        void ShowInFolderByTaskId([In] int taskId);
        [DispId(0x60020002)]
        void AuthDevice([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] int isAuth, [In] int isSave);
        [DispId(0x60020003)]
        void CancelTask([In] int taskId);
    }

    [ComImport, Guid("5FADD55C-F205-4AFA-B623-687EEB5E892D"), TypeIdentifier]
	public interface IToasterInterface
	{
        /// <summary>
        /// Late-bound callers depend on these dispatch IDs staying as declared. The values argument
        /// is a serialized key/value map that the implementation parses.
        /// </summary>
        [DispId(0x60020000)]
        void DisplayToast([In] DTToastTemplateType type, [In, MarshalAs(UnmanagedType.BStr)] string values);
        [DispId(0x60020001)]
        void ModifyToast([In, MarshalAs(UnmanagedType.BStr)] string values);
        [DispId(0x60020002)]
        void RemoveToast([In] int taskId);
        [DispId(0x60020003)]
        void RegisterAppForNotificationSupport([In, MarshalAs(UnmanagedType.Interface)] INotificationActionHandler handler);
        [DispId(0x60020004)]
        void UnregisterApp();		
	}
}

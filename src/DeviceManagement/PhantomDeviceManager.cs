/*
 * Removes phantom devices: devices that are in the device installer's list for one enumerator but
 * have no devnode. UninstallPhantomDevices loads newdev.dll and builds a device information set
 * over all classes for the enumerator. It walks that set by index and passes each member without a
 * devnode to JalraLiaUninstallDeviceInfo. That method reads the driver INF path, then either calls
 * DiUninstallDevice and deletes the INF, or falls back to a DIF_REMOVE class-installer call, and
 * maps the outcome to a VirtualScsiStatus. The walk ends early only on an out-of-resources result,
 * and finally blocks release the set and the library handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DeviceManagement
{
	public static class PhantomDeviceManager
	{
		/// <summary>
		/// This is the only flag passed to SetupDiGetClassDevs; without DIGCF_PRESENT, devices that
		/// are not currently present stay in the set, which is what lets phantoms be found.
		/// </summary>
		private const uint DIGCF_ALLCLASSES = 0x00000004;
		private const uint DIF_REMOVE = 0x00000005;
		private const uint DI_REMOVEDEVICE_GLOBAL = 0x00000001;
		/// <summary>
		/// Tested together with DI_NEEDRESTART after DIF_REMOVE; either bit set turns the result
		/// into the reboot-required status.
		/// </summary>
		private const uint DI_NEEDREBOOT = 0x00000100;
		private const uint DI_NEEDRESTART = 0x00000080;
		private const uint SUOI_FORCEDELETE = 0x00000001;
		private const uint DEVPROP_TYPE_STRING = 18;
		/// <summary>
		/// This code and ERROR_NO_SYSTEM_RESOURCES are the only errors mapped to
		/// VIRTUAL_SCSI_INSUFFICIENT_RESOURCES, which stops the whole walk.
		/// </summary>
		private const uint ERROR_NOT_ENOUGH_MEMORY = 8;
		private const uint ERROR_NO_SYSTEM_RESOURCES = 1450;
		/// <summary>
		/// UninstallPhantomDevices treats a device as a phantom only when CM_Get_DevNode_Status
		/// returns exactly this code.
		/// </summary>
		private const uint CR_NO_SUCH_DEVNODE = 0x0000000D;

		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern nint SetupDiGetClassDevs(nint ClassGuid, [MarshalAs(UnmanagedType.LPWStr)] string Enumerator, nint hwndParent, uint Flags);

		[DllImport("setupapi.dll", SetLastError = true)]
		static extern bool SetupDiEnumDeviceInfo(nint DeviceInfoSet, uint MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		static extern bool SetupDiDestroyDeviceInfoList(nint DeviceInfoSet);



		/// <summary>
		/// Called only when GetProcAddress finds this export in the loaded newdev.dll; otherwise
		/// the DIF_REMOVE path runs instead.
		/// </summary>
		[DllImport("newdev.dll", SetLastError = true)]
		static extern bool DiUninstallDevice(nint hwndParent, nint DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, uint Flags, out bool NeedReboot);

		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern bool SetupDiGetDeviceProperty(nint DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, ref DEVPROPKEY PropertyKey,
			out uint PropertyType, [Out] byte[] PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize, uint Flags);

		[DllImport("setupapi.dll", SetLastError = true)]
		static extern bool SetupDiSetSelectedDevice(nint DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData);

		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern bool SetupUninstallOEMInf(string InfFileName, uint Flags, nint Reserved);

		/// <summary>
		/// Returns a CONFIGRET code directly instead of setting the last error, so SetLastError is
		/// not needed.
		/// </summary>
		[DllImport("cfgmgr32.dll")]
		static extern uint CM_Get_DevNode_Status(out uint pulStatus, out uint pulProblemNumber, uint dnDevInst, uint ulFlags);



		[DllImport("setupapi.dll", SetLastError = true)]
		static extern bool SetupDiSetClassInstallParams(nint DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, ref SP_REMOVEDEVICE_PARAMS ClassInstallParams, uint ClassInstallParamsSize);
		[DllImport("setupapi.dll", SetLastError = true)]
		static extern bool SetupDiCallClassInstaller(uint InstallFunction, nint DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData);
		[DllImport("setupapi.dll", SetLastError = true)]
		static extern bool SetupDiGetDeviceInstallParams(nint DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, ref SP_DEVINSTALL_PARAMS DeviceInstallParams);

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		static extern nint LoadLibrary(string lpFileName);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool FreeLibrary(nint hModule);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern nint GetProcAddress(nint hModule, string lpProcName);

		/// <summary>
		/// Takes a format string and arguments in string.Format style, as the {0} placeholders in
		/// the log messages show.
		/// </summary>
		public delegate void Logger(string message, params object[] args);
		/// <summary>
		/// SetupDiGetClassDevs signals failure with this value (-1), not with zero.
		/// </summary>
		static readonly nint INVALID_HANDLE_VALUE = new IntPtr(-1);

		/// <summary>
		/// Устанавливает обработчик логирования
		/// </summary>
		/// <param name="logger">Обработчик логирования</param>
		public static void SetLogger(Logger logger)
		{
			// Passing null installs an empty delegate, so Log can always be invoked without a null
			// check.
			Log = logger ?? ((message, args) => { /* do nothing */ });
		}

		private static Logger Log = (message, args) => { /* do nothing */ };

		/// <summary>
		/// Starts from VIRTUAL_SCSI_NOT_EXIST and keeps it for every failure except an
		/// out-of-resources error. The caller therefore reads NOT_EXIST as a plain failure and
		/// INSUFFICIENT_RESOURCES as a reason to stop.
		/// </summary>
		private static VirtualScsiStatus JalraLiaUninstallDeviceInfo(nint hNewdev, nint deviceInfoSet,
			ref SP_DEVINFO_DATA deviceInfoData)
		{
			VirtualScsiStatus ins_status = VirtualScsiStatus.VIRTUAL_SCSI_NOT_EXIST;

			nint pDiUninstallDevice = GetProcAddress(hNewdev, "DiUninstallDevice");

			string infPath = string.Empty;
			uint requiredSize;
			// Holds at most 16 UTF-16 characters including the terminator; if the property does
			// not fit or is not a string, infPath stays empty and no INF is deleted later.
			byte[] buffer = new byte[32];
			uint propType;
			if (SetupDiGetDeviceProperty(deviceInfoSet, ref deviceInfoData,
				ref DEVPROPKEY.DEVPKEY_Device_DriverInfPath, out propType, buffer, (uint)buffer.Length, out requiredSize, 0)
				&& propType == DEVPROP_TYPE_STRING)
			{
				// The whole buffer is decoded and trailing NULs are trimmed. For example,
				// "oem5.inf" fills 18 bytes, and the remaining 14 zero bytes become NULs that
				// TrimEnd removes.
				infPath = System.Text.Encoding.Unicode.GetString(buffer).TrimEnd('\0');
				Log("JalraLiaUninstallDeviceInfo: INF path is '{0}'.", infPath);
			}
			else
			{
				Log("JalraLiaUninstallDeviceInfo: INF path is unknown.");
			}

			// Marks this member as the selected device of the set before either removal path runs.
			SetupDiSetSelectedDevice(deviceInfoSet, ref deviceInfoData);

			if (pDiUninstallDevice != IntPtr.Zero)
			{
				bool rebootNeeded;
				if (DiUninstallDevice(IntPtr.Zero, deviceInfoSet, ref deviceInfoData, 0, out rebootNeeded))
				{
					Log("JalraLiaUninstallDeviceInfo: device uninstalled successfully, reboot is {0}required", rebootNeeded ? "" : "not ");

					ins_status = rebootNeeded ? VirtualScsiStatus.VIRTUAL_SCSI_ERROR_REBOOT_REQUIRED : VirtualScsiStatus.VIRTUAL_SCSI_SUCCESS;

					// The INF is deleted only after a successful uninstall and only when its path
					// was read; SUOI_FORCEDELETE asks for removal even if the INF is still in use.
					if (!string.IsNullOrEmpty(infPath))
					{
						if (SetupUninstallOEMInf(infPath, SUOI_FORCEDELETE, IntPtr.Zero))
						{
							Log("JalraLiaUninstallDeviceInfo: INF file was removed.");
						}
						else
						{
							Log("JalraLiaUninstallDeviceInfo: unable to remove INF file, error {0}!", Marshal.GetLastWin32Error());
						}
					}


				}
				else
				{
					int err = Marshal.GetLastWin32Error();
					// Any other error leaves the status at NOT_EXIST, and the caller moves on to
					// the next device.
					if (err == ERROR_NOT_ENOUGH_MEMORY || err == ERROR_NO_SYSTEM_RESOURCES)
					{
						Log("JalraLiaUninstallDeviceInfo: unable to uninstall device because of insufficient resources");
						ins_status = VirtualScsiStatus.VIRTUAL_SCSI_INSUFFICIENT_RESOURCES;
					}
					else
					{
						Log("JalraLiaUninstallDeviceInfo: unable to uninstall device, error {0}", err);
					}
				}
			}
			else
			{
				// The header's cbSize is the size of the header alone, while the size passed to
				// SetupDiSetClassInstallParams is that of the whole remove-params struct.
				var hdr = new SP_CLASSINSTALL_HEADER();
				hdr.cbSize = (uint)Marshal.SizeOf(hdr);
				hdr.InstallFunction = DIF_REMOVE;

				var rdparams = new SP_REMOVEDEVICE_PARAMS();
				rdparams.ClassInstallHeader = hdr;
				// Global scope removes the device from all hardware profiles; HwProfile only
				// matters for profile-specific removal, so it stays 0.
				rdparams.Scope = DI_REMOVEDEVICE_GLOBAL;
				rdparams.HwProfile = 0;

				// The whole remove-params struct is passed, so Scope and HwProfile reach the call.
				if (SetupDiSetClassInstallParams(deviceInfoSet, ref deviceInfoData, ref rdparams, (uint)Marshal.SizeOf(rdparams)))
				{
					if (SetupDiCallClassInstaller(DIF_REMOVE, deviceInfoSet, ref deviceInfoData))
					{
						// cbSize must be filled in before the call, or
						// SetupDiGetDeviceInstallParams rejects the struct.
						SP_DEVINSTALL_PARAMS deviceInstallParams = new SP_DEVINSTALL_PARAMS { cbSize = (uint)Marshal.SizeOf<SP_DEVINSTALL_PARAMS>() };
						// If the params cannot be read, the removal still counts as success with
						// no reboot needed.
						if (SetupDiGetDeviceInstallParams(deviceInfoSet, ref deviceInfoData, ref deviceInstallParams) &&
							(deviceInstallParams.Flags & (DI_NEEDRESTART | DI_NEEDREBOOT)) != 0)
						{
							Log("JalraLiaUninstallDeviceInfo: DIF_REMOVE successful, reboot is required");
							ins_status = VirtualScsiStatus.VIRTUAL_SCSI_ERROR_REBOOT_REQUIRED;
						}
						else
						{
							Log("JalraLiaUninstallDeviceInfo: DIF_REMOVE successful, reboot is not required");
							ins_status = VirtualScsiStatus.VIRTUAL_SCSI_SUCCESS;
						}
					}
					else
					{
						int err = Marshal.GetLastWin32Error();
						if (err == ERROR_NOT_ENOUGH_MEMORY || err == ERROR_NO_SYSTEM_RESOURCES)
						{
							Log("JalraLiaUninstallDeviceInfo: unable to uninstall device via DIF_REMOVE because of insufficient resources");
							ins_status = VirtualScsiStatus.VIRTUAL_SCSI_INSUFFICIENT_RESOURCES;
						}
						else
						{
							Log("JalraLiaUninstallDeviceInfo: unable to uninstall device via DIF_REMOVE, error {0}", err);
						}
					}
				}
				else
				{
					Log("JalraLiaUninstallDeviceInfo: unable to set class install params, error {0}", Marshal.GetLastWin32Error());
				}
			}

			return ins_status;
		}

		/// <summary>
		/// Выполняет удаление всех phantom-устройств для перечислителя.
		/// </summary>
		/// <param name="enumerator">Перечислитель устройств</param>
		public static void UninstallPhantomDevices(string enumerator)
		{
			nint hNewdev = LoadLibrary("newdev.dll");
			if (hNewdev == IntPtr.Zero)
			{
				Log("UninstallPhantomDevices: unable to get newdev.dll handle. Error: {0}", Marshal.GetLastWin32Error());
				return;
			}

			try
			{
				// A zero class GUID combined with DIGCF_ALLCLASSES limits the set only by the
				// enumerator string.
				nint deviceInfoSet = SetupDiGetClassDevs(IntPtr.Zero, enumerator, IntPtr.Zero, DIGCF_ALLCLASSES);
				if (deviceInfoSet == INVALID_HANDLE_VALUE)
				{
					Log("UninstallSCSIBus: SetupDiGetClassDevs failed for phantom devices {0} with error {1}", enumerator, Marshal.GetLastWin32Error());
					return;
				}

				try
				{
					// The index is post-incremented; the loop ends when SetupDiEnumDeviceInfo
					// fails past the last member. The same deviceInfoData, with cbSize set once,
					// is reused for each member.
					uint i = 0;
					SP_DEVINFO_DATA deviceInfoData = new SP_DEVINFO_DATA()
					{
						cbSize = (uint)Marshal.SizeOf<SP_DEVINFO_DATA>()
					};

					while (SetupDiEnumDeviceInfo(deviceInfoSet, i++, ref deviceInfoData))
					{
						// An attached device has a devnode; only those without one are phantoms.
						if (CM_Get_DevNode_Status(out _, out _, deviceInfoData.DevInst, 0) != CR_NO_SUCH_DEVNODE)
						{
							continue;
						}
						switch (JalraLiaUninstallDeviceInfo(hNewdev, deviceInfoSet, ref deviceInfoData))
						{
							case VirtualScsiStatus.VIRTUAL_SCSI_INSUFFICIENT_RESOURCES:
								// no more studing..
								Log("UninstallSCSIBus: unable to uninstall phantom device because of insufficient resources");
								// Returning here still runs both finally blocks, so the set is
								// destroyed and newdev.dll is freed.
								return;
							case VirtualScsiStatus.VIRTUAL_SCSI_ERROR_REBOOT_REQUIRED:
								Log("UninstallSCSIBus: phantom device removed, reboot is required");
								break;
							case VirtualScsiStatus.VIRTUAL_SCSI_SUCCESS:
								Log("UninstallSCSIBus: phantom device removed, reboot is not required");
								break;
							// Reached for VIRTUAL_SCSI_NOT_EXIST, which is what
							// JalraLiaUninstallDeviceInfo returns on ordinary failures; the walk
							// continues.
							default:
								Log("UninstallSCSIBus: unable to uninstall phantom device");
								break;
						}
					}
				}
				finally
				{
					SetupDiDestroyDeviceInfoList(deviceInfoSet);
				}

			}
			finally
			{
				{
					if (hNewdev != IntPtr.Zero)
					{
						FreeLibrary(hNewdev);
					}
				}
			}


		}

		[StructLayout(LayoutKind.Sequential)]
		struct DEVPROPKEY
		{
			public Guid fmtid;
			public uint pid;
			/// <summary>
			/// Static but not readonly, because it is passed by ref to SetupDiGetDeviceProperty,
			/// which a readonly field outside a constructor cannot be.
			/// </summary>
			public static DEVPROPKEY DEVPKEY_Device_DriverInfPath = new DEVPROPKEY
			{
				fmtid = new Guid(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6),
				pid = 5
			};
		}

		[StructLayout(LayoutKind.Sequential)]
		struct SP_CLASSINSTALL_HEADER
		{
			public uint cbSize;
			public uint InstallFunction;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct SP_REMOVEDEVICE_PARAMS
		{
			public SP_CLASSINSTALL_HEADER ClassInstallHeader;
			public uint Scope;
			public uint HwProfile;
		}

		/// <summary>
		/// Reserved is nint so the struct layout matches both 32- and 64-bit processes; callers set
		/// cbSize from Marshal.SizeOf before use.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct SP_DEVINFO_DATA
		{
			public uint cbSize;
			public Guid ClassGuid;
			public uint DevInst;
			public nint Reserved;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct SP_DEVINSTALL_PARAMS
		{
			public uint cbSize;
			public uint Flags;
			public uint FlagsEx;
			public nint hwndParent;
			public nint InstallMsgHandler;
			public nint InstallMsgHandlerContext;
			public nint FileQueue;
			public nint ClassInstallReserved;
			public uint Reserved;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string DriverPath;
		}

	}
}

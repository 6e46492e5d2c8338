using System;
using System.Collections.Generic;
using Microsoft.Win32;
using JalraLia.NET.Common.Utils;

namespace FileAssociation
{
	/// <summary>
	/// FileAssociationManager
	/// </summary>
	public static class FileAssociationManager
	{
		/// <summary>
		/// Config name for saving owned file types
		/// </summary>
		private const string FILE_ASSOCIATION_SAVING_CONFIG = "FileTypesSave";
		/// <summary>
		/// Ends with a dot so that appending an extension such as "iso" gives the ".iso" key.
		/// </summary>
		private const string EXPLORER_FILE_EXT_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.";
		private const string FILE_ASSOCIATION_PROG_ID = "DAEMON.Tools.Lite";
		private const string FILE_ASSOCIATION_ICON_PATH = @"DTAgent.exe,0";
		/// <summary>
		/// The leading quote is added at use, before the install path, so a path with spaces stays
		/// one token.
		/// </summary>
		private const string FILE_ASSOCIATION_COMMAND_OPEN = @"DTAgent.exe"" -shellmount ""%1""";

		private static string _installPath = String.Empty;
		private static string _descriptionString = String.Empty;

		/// <summary>
		/// Default file association strings
		/// </summary>
		private static readonly Dictionary<SupportedFileType, string> SupportedFileExt =
			new Dictionary<SupportedFileType, string>()
		{
			{ SupportedFileType.sftMDS, "mds" }, 
			{ SupportedFileType.sftMDF, "mdf" }, 
			{ SupportedFileType.sftMDX, "mdx" },
			{ SupportedFileType.sftISO, "iso" }, 
			{ SupportedFileType.sftISOWV, "wv" }, 
			{ SupportedFileType.sftIMG, "img" }, 
			{ SupportedFileType.sftISZ, "isz" },
			{ SupportedFileType.sftB5T, "b5t" }, 
			{ SupportedFileType.sftB6T, "b6t" }, 
			{ SupportedFileType.sftBWT, "bwt" },
			{ SupportedFileType.sftCCD, "ccd" }, 
			{ SupportedFileType.sftCDI, "cdi" }, 
			{ SupportedFileType.sftCUE, "cue" },
			{ SupportedFileType.sftNRG, "nrg" }, 
			{ SupportedFileType.sftVHD, "vhd" }, 
			{ SupportedFileType.sftTC, "tc" },
			{ SupportedFileType.sftHC, "hc" }, 
			{ SupportedFileType.sftVMDK, "vmdk" }, 
			{ SupportedFileType.sftiSCSI, "iscsi" },
			{SupportedFileType.sftZIP, "zip"},
			{SupportedFileType.sftVDI, "vdi"}, 
			{ SupportedFileType.sftRAR, "rar" }, 
			{ SupportedFileType.sft7Z, "7z" }, 
			{ SupportedFileType.sft7Z001, "001" }, 
			{ SupportedFileType.sftWIM, "wim" }, 
			{ SupportedFileType.sftDAA, "daa" }, 
			{ SupportedFileType.sftBIN, "bin" }, 
			{ SupportedFileType.sftUIF, "uif" }
		};

		/// <summary>
		/// Reverse of SupportedFileExt; both maps must be kept in step when a type is added.
		/// </summary>
		private static readonly Dictionary<string, SupportedFileType> FileExtStrToEnum =
			new Dictionary<string, SupportedFileType>()
		{
			{ "mds", SupportedFileType.sftMDS },
			{ "mdf", SupportedFileType.sftMDF },
			{ "mdx", SupportedFileType.sftMDX },
			{ "iso", SupportedFileType.sftISO },
			{ "wv", SupportedFileType.sftISOWV },
			{ "img", SupportedFileType.sftIMG },
			{ "isz", SupportedFileType.sftISZ },
			{ "b5t", SupportedFileType.sftB5T },
			{ "b6t", SupportedFileType.sftB6T },
			{ "bwt", SupportedFileType.sftBWT },
			{ "ccd", SupportedFileType.sftCCD },
			{ "cdi", SupportedFileType.sftCDI },
			{ "cue", SupportedFileType.sftCUE },
			{ "nrg", SupportedFileType.sftNRG },
			{ "vhd", SupportedFileType.sftVHD },
			{ "tc", SupportedFileType.sftTC },
			{ "hc", SupportedFileType.sftHC },
			{ "vmdk", SupportedFileType.sftVMDK },
			{ "iscsi", SupportedFileType.sftiSCSI },
			{ "zip", SupportedFileType.sftZIP },
			{ "vdi", SupportedFileType.sftVDI },
			{ "rar", SupportedFileType.sftRAR },
			{ "7z", SupportedFileType.sft7Z },
			{ "001", SupportedFileType.sft7Z001 },
			{ "wim", SupportedFileType.sftWIM },
			{ "daa", SupportedFileType.sftDAA },
			{ "bin", SupportedFileType.sftBIN },
			{ "uif", SupportedFileType.sftUIF }
		};


		/// <summary>
		/// Проверяет ассоциирован ли тип файла с нашим приложением
		/// </summary>
		public static bool IsFileTypeAssociated(SupportedFileType fileType)
		{
			// A user choice pointing at us wins; otherwise the class key must be ours with no
			// other program chosen by the user.
			return IsExplorerUserChoice(fileType, true) || (IsOurFileAssociation(fileType) && !IsExplorerUserChoice(fileType, false));
		}

		/// <summary>
		/// Associate a single File Type with the DAEMON Tools Lite
		/// </summary>
		public static bool SetNewFileAssociation(SupportedFileType fileType)
		{
			if (!InitAndCheckFileAssociationProgID()) // установка и запись путей для дефолтных действий экспловера и Open With -> DT
				return false;

			// 7z also covers split "001" archives, and iso also covers "wv", so paired types are
			// switched together.
			if (fileType == SupportedFileType.sft7Z)
				SetNewFileAssociation(SupportedFileType.sft7Z001);
			if (fileType == SupportedFileType.sftISO)
				SetNewFileAssociation(SupportedFileType.sftISOWV);


			// A user choice for another program would hide the class-root association, so it is
			// removed first.
			if (IsExplorerUserChoice(fileType, false))
				RemoveExplorerUserChoice(fileType);

			if (!IsOurFileAssociation(fileType))
			{
				// The previous handler is saved before being overwritten so that
				// SetOldFileAssociation can restore it.
				if (!SaveOldFileAssociation(fileType))
					return false;
				return SetFileAssociation(fileType, FILE_ASSOCIATION_PROG_ID);
			}

			// Also false when the type was already ours, so false does not always mean failure.
			return false;
		}

		/// <summary>
		/// Removes the specified supported file type from the list of DAEMON Tools Lite handled file types
		/// </summary>
		public static bool SetOldFileAssociation(SupportedFileType fileType)
		{
			if (fileType == SupportedFileType.sft7Z)
				SetOldFileAssociation(SupportedFileType.sft7Z001);
			if (fileType == SupportedFileType.sftISO)
				SetOldFileAssociation(SupportedFileType.sftISOWV);

			if (IsExplorerUserChoice(fileType, true))
				RemoveExplorerUserChoice(fileType);

			if (!IsOurFileAssociation(fileType))
			{
				// Records that the type is not held by us: 0 here, 1 below, read back by
				// IsSavedDTAssoc.
				RegistryHelper.SetValue(SupportedFileExt[fileType], FILE_ASSOCIATION_SAVING_CONFIG, 0, true);
				return false;
			}

			RegistryHelper.SetValue(SupportedFileExt[fileType], FILE_ASSOCIATION_SAVING_CONFIG, 1, true);
			string fileExt = "." + SupportedFileExt[fileType];
			string fileKey = FILE_ASSOCIATION_SAVING_CONFIG + @"\" + fileExt;

			// An empty saved type makes SetFileAssociation delete the extension key.
			string fileType_LastType = RegistryHelper.GetString("Type", fileKey, String.Empty, true);
			return SetFileAssociation(fileType, fileType_LastType);
		}

		/// <summary>
		/// Switch FileType to string
		/// </summary>
		/// <param name="fileType"></param>
		/// <param name="outString">Out string extension</param>
		/// <returns>True if success</returns>
		public static bool ToString(SupportedFileType fileType, out string outString)
		{
			outString = String.Empty;

			string res;
			if (SupportedFileExt.TryGetValue(fileType, out res))
			{
				outString = res;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Switch string to FileType
		/// </summary>
		/// <param name="imageExt"></param>
		/// <param name="outFileType">Out enum extension</param>
		/// <returns>True if success</returns>
		public static bool ToFileType(string imageExt, out SupportedFileType outFileType)
		{
			outFileType = SupportedFileType.sftMDS;
			// Lookup is by bare lower-case extension without the dot; a null imageExt throws here.
			return FileExtStrToEnum.TryGetValue(imageExt.ToLower(), out outFileType);
		}

		/// <summary>
		/// Sets the path that file association will use for its parameters.
		/// </summary>
		/// <param name="path">DT Lite install path</param>
		public static void SetInstallPath(string path)
		{
			_installPath = path;
			if (!_installPath.EndsWith("\\"))
				_installPath += "\\";
		}

		/// <summary>
		/// Sets file association description string.
		/// </summary>
		public static void SetFileDescriptionString(string description)
		{
			_descriptionString = description;
		}

		/// <summary>
		/// Switches file association.
		/// </summary>
		/// <param name="fileType"></param>
		/// <param name="enable"></param>
		public static void SwitchFileAssociation(SupportedFileType fileType, bool enable)
		{
			if (enable)
				SetNewFileAssociation(fileType);
			else
				SetOldFileAssociation(fileType);
		}

		public static bool IsSavedDTAssoc(string fileType)
		{
			fileType = fileType.ToLower();
			// Archive types default to not associated; all image types default to associated.
			bool defaultValue = !(fileType == "zip" || fileType == "rar" || fileType == "7z" || fileType == "001" || fileType == "wim");

			return RegistryHelper.GetBool(fileType, FILE_ASSOCIATION_SAVING_CONFIG, defaultValue, true);
		}

		/// <summary>
		/// Проверяет выбор пользователя в Explorer для типа файла
		/// </summary>
		/// <returns>True, если выбор пользователя указывает на наше (или, при ourApplication == false, на чужое) приложение, иначе False</returns>
		private static bool IsExplorerUserChoice(SupportedFileType fileType, bool ourApplication)
		{
			string checkKey = EXPLORER_FILE_EXT_KEY + SupportedFileExt[fileType];
			bool isOurApp = false;
			try
			{
				using (RegistryKey fileExtKey = Registry.CurrentUser.OpenSubKey(checkKey))
				{
					if (IsWindowsVistaOrLater())
					{
						string progIdsKeyStr = checkKey + @"\OpenWithProgids";
						using (RegistryKey progidsKey = Registry.CurrentUser.OpenSubKey(progIdsKeyStr))
						{
							if (progidsKey?.GetValue(FILE_ASSOCIATION_PROG_ID) != null)
								isOurApp = true;
						}

						// From Vista on, the actual choice lives in the UserChoice subkey; before
						// that the FileExts key itself is read.
						checkKey += @"\UserChoice";
					}

					using (RegistryKey choiceKey = Registry.CurrentUser.OpenSubKey(checkKey))
					{
						if (choiceKey != null)
						{
							// Inside this branch, the UserChoice Progid decides the result and
							// replaces what OpenWithProgids set.
							string progId = choiceKey.GetValue("Progid")?.ToString();
							if (progId != null)
							{
								isOurApp = progId == FILE_ASSOCIATION_PROG_ID;
								if (!ourApplication)
								{
									// For ourApplication false, the result is true only for a
									// non-empty ProgId that is not ours.
									isOurApp = !String.IsNullOrEmpty(progId) && progId != FILE_ASSOCIATION_PROG_ID;
								}
							}
							else if (!IsWindowsVistaOrLater() && !ourApplication && choiceKey.GetValue("Application") != null)
							{
								isOurApp = true;
							}
						}
					}
				}
			}
			catch
			{
				return false;
			}

			return isOurApp;
		}

		/// <summary>
		/// Проверяет, что расширение указывает на наше приложение
		/// </summary>
		/// <param name="fileType"></param>
		/// <returns>True, если HKEY_CLASSES_ROOT\.XXX указывает на наш ProgID, иначе False</returns>
		private static bool IsOurFileAssociation(SupportedFileType fileType)
		{
			string fileExt = "." + SupportedFileExt[fileType];
			try
			{
				// Opened writable and created when missing, so even a read check can leave an
				// empty extension key behind.
				using (RegistryKey newKey = Registry.ClassesRoot.OpenSubKey(fileExt, true))
				{
					if (newKey == null)
					{
						Registry.ClassesRoot.CreateSubKey(fileExt)?.Dispose();
						return false;
					}
					return newKey.GetValue("")?.ToString() == FILE_ASSOCIATION_PROG_ID;
				}
			}
			catch
			{
				return false;
			}
		}

		/// Устранить приоритеты File Extension от Explorer
		/// чтобы мы могли ассоциировать свои плагины. Теперь наше приложение первое в списке с другими.
		private static void RemoveExplorerUserChoice(SupportedFileType fileType)
		{
			string checkKey = EXPLORER_FILE_EXT_KEY + SupportedFileExt[fileType];
			try
			{
				using (RegistryKey fileExtKey = Registry.CurrentUser.OpenSubKey(checkKey, true))
				{
					if (fileExtKey == null)
						return;

					if (IsWindowsVistaOrLater())
					{
						// Both the choice and our OpenWithProgids entry are removed, so the
						// class-root default takes effect again.
						fileExtKey.DeleteSubKey(@"UserChoice", false);

						string progIdsKeyStr = checkKey + @"\OpenWithProgids";
						using (RegistryKey progidsKey = Registry.CurrentUser.OpenSubKey(progIdsKeyStr, true))
						{
							progidsKey?.DeleteValue(FILE_ASSOCIATION_PROG_ID, false);
						}
					}
					else
					{
						fileExtKey.DeleteValue("Progid", false);
						fileExtKey.DeleteValue("Application", false);
					}
				}
			}
			catch
			{
				//Ignored
			}
		}


		/// <summary>
		/// Проверяет установлены ли нужные ключи и резервирует DAEMON.Tools.Lite записью в Software\Classes\DAEMON.Tools.Lite\DefaultIcon
		/// </summary>
		/// <returns>True при успешном завершении записей, иначе False</returns>
		private static bool InitAndCheckFileAssociationProgID()
		{
			try
			{
				//For consistency, the ProgID should use the following format: Company.Component.Version. The separate elements are defined as follows:
				//Company	The name of the application vendor.
				//Component	Name of application.
				//Version	Optional. The version number of the application. If an application is developed in a programming language, it might be appropriate to use this element to distinguish a version created with that language.
				//Examples:
				//Microsoft.Excel.1
				//Lotus.1-2-3.20

				//Try opening/creating key
				using (RegistryKey newKey = Registry.ClassesRoot.OpenSubKey(FILE_ASSOCIATION_PROG_ID, true) ?? Registry.ClassesRoot.CreateSubKey(FILE_ASSOCIATION_PROG_ID))
				{
					// The ProgID is filled only when its default value is empty; an existing
					// registration keeps its icon and command.
					if ((newKey.GetValue("")?.ToString() ?? "") == String.Empty)
					{
						//Init DefaultIcon and shell also
						newKey.SetValue("", _descriptionString, RegistryValueKind.String);

						using (RegistryKey defaultIconKey = newKey.CreateSubKey(@"DefaultIcon"))
						{
							string iconPath = _installPath + FILE_ASSOCIATION_ICON_PATH;
							defaultIconKey.SetValue("", iconPath, RegistryValueKind.String);
						}

						using (RegistryKey shellKey = newKey.CreateSubKey(@"shell\open\command"))
						{
							// Gives "\"<install>\DTAgent.exe\" -shellmount \"%1\"", so
							// SetInstallPath must be called before this.
							var commandOpen = "\"" + _installPath + FILE_ASSOCIATION_COMMAND_OPEN;
							shellKey.SetValue(
								"",
								commandOpen,
								RegistryValueKind.String);
						}
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Save the old file association to the saving list
		/// </summary>
		/// <param name="fileType"></param>
		/// <returns>True при успешном завершении записи, иначе False</returns>
		private static bool SaveOldFileAssociation(SupportedFileType fileType)
		{
			string fileExt = "." + SupportedFileExt[fileType];
			try
			{
				using (RegistryKey storeKey = Registry.ClassesRoot.OpenSubKey(fileExt, true) ?? Registry.ClassesRoot.CreateSubKey(fileExt))
				{
					string defaultValue = storeKey.GetValue("")?.ToString() ?? "";
					string savedFTypeKey = FILE_ASSOCIATION_SAVING_CONFIG + @"\" + fileExt;
					RegistryHelper.SetString("Type", savedFTypeKey, defaultValue, true);

					return true;
				}
			}
			catch
			{
				return false;
			}
		}


		/// <summary>
		/// Sets the file association for a particular file extension.
		/// </summary>
		/// <param name="fileType"></param>
		/// <param name="progId">protId to use</param>
		/// <returns>True при успешном завершении записи, иначе False</returns>
		private static bool SetFileAssociation(SupportedFileType fileType, string progId)
		{
			string fileExt = "." + SupportedFileExt[fileType];

			try
			{
				using (RegistryKey newKey = Registry.ClassesRoot.OpenSubKey(fileExt, true) ?? Registry.ClassesRoot.CreateSubKey(fileExt))
				{
					if (String.IsNullOrEmpty(progId))
					{
						newKey.DeleteValue("", false);
						// With no previous handler, both the default value and the whole extension
						// key are removed; a key with subkeys makes this throw and return false.
						Registry.ClassesRoot.DeleteSubKey(fileExt, false);
					}
					else
					{
						newKey.SetValue("", progId, RegistryValueKind.String);
					}
					return true;
				}
			}
			catch
			{
				return false;
			}
		}

		private static bool IsWindowsVistaOrLater()
		{
			// Major version 6 covers Vista and every later release that reports its true version.
			return Environment.OSVersion.Version.Major >= 6;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.WCF;
using DotNetCommon.Utils;
using UacHelper.SharedClasses;

namespace DotNetCommon.App
{
    /// <summary>
    /// The operations that change the machine rather than the user's settings.
    /// </summary>
    [ServiceContract]
    public interface IAdminOperationsService : IInterProcessCommunicationServiceWCF
    {
        [OperationContract]
        bool RegisterShellExtensions(bool enable);

        [OperationContract]
        bool SetFileAssociations(List<ImageExtensionBase> extensions);
    }

    /// <summary>
    /// Does the operations: the shell extension is (un)registered with regsvr32 and the file types
    /// are given to the engine's file association manager.
    /// </summary>
    public class AdminOperationsService : BaseInterProcessCommunicationServiceWCF, IAdminOperationsService
    {
        private const string SHELL_EXTENSION_DLL = "DTShellExt.dll";

        /// <summary>
        /// False when the extension is not beside the program or regsvr32 fails; on success
        /// Config\ShellExtensionsRegistered records the new state.
        /// </summary>
        public bool RegisterShellExtensions(bool enable)
        {
            string dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SHELL_EXTENSION_DLL);
            if (!File.Exists(dll))
            {
                Tracer.TraceWrite("Shell extension not found: " + dll);
                return false;
            }
            try
            {
                using (Process regsvr = Process.Start(new ProcessStartInfo("regsvr32.exe", (enable ? "/s \"" : "/s /u \"") + dll + "\"") { UseShellExecute = false }))
                {
                    regsvr.WaitForExit();
                    if (regsvr.ExitCode != 0)
                        return false;
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, nameof(RegisterShellExtensions));
                return false;
            }
            RegistryHelper.SetValue("Config", "ShellExtensionsRegistered", enable);
            return true;
        }

        public bool SetFileAssociations(List<ImageExtensionBase> extensions)
        {
            try
            {
                var manager = EngineHelper.DaemonEngine.GetFileAssociationManager();
                foreach (ImageExtensionBase extension in extensions)
                {
                    manager.SetFileAssociation(extension.FileType, extension.Checked ? 1 : 0);
                }
                return true;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, nameof(SetFileAssociations));
                return false;
            }
        }
    }

    /// <summary>
    /// Runs the admin operations in this process (the client runs with the rights they need); the
    /// WCF helper process is the other mode of BaseWCFOperationDecider.
    /// </summary>
    public class AdminOperationsDecider : BaseWCFOperationDecider<IAdminOperationsService, AdminOperationsService>
    {
        protected override string PipeName => "DTLiteAdminOperations";
        protected override string HelperApplicationName => "DTAdminHelper.exe";
        protected override string HelperApplicationMutex => "DTLiteAdminOperationsMutex";
        protected override string RunVerb => "runas";
        protected override bool IsExecuteInternally => true;

        public bool RegisterShellExtensions(bool enable)
        {
            return DecideAndExecuteBoolServiceOperationWithParams(new object[] { enable });
        }

        public bool SetFileAssociations(List<ImageExtensionBase> extensions)
        {
            return DecideAndExecuteBoolServiceOperationWithParams(new object[] { extensions });
        }
    }
}

using System;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Structs;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// Application-wide events between view models that do not know each other. A Fire method
    /// raises its event for every subscriber; firing with no subscriber does nothing.
    /// Partial: the wizard events that carry a DTWizardBase live beside the wizard framework.
    /// </summary>
    public static partial class EventAggregator
    {
        public static event Action OnApplicationClosing;
        public static event Action OnBeforeMainContentChanged;
        public static event Action OnShowWizardPanel;
        public static event Action OnRecheckWinIntegration;
        public static event Action OnRecheckCatchShellIntegration;
        public static event Action OnUpdateIsAvailable;
        public static event Action OnLicenseStateSavedAndReady;
        public static event Action<string> OnWizardChanged;
        public static event Action<string> OnWizardClosed;
        public static event Action<MenuSize> OnMenuSizeChanged;
        public static event Action<NetworkDevice> OnNetworkDevicePageChanged;
        public static event Action<NetworkDevice> OnNetworkDevicePageClosed;
        public static event Action<NetworkDevice> OnNetworkDeviceStoppedBrowsing;

        public static void FireApplicationClosing() { OnApplicationClosing?.Invoke(); }

        public static void FireBeforeMainContentChanged() { OnBeforeMainContentChanged?.Invoke(); }

        public static void FireShowWizardPanel() { OnShowWizardPanel?.Invoke(); }

        public static void FireRecheckWinIntegration() { OnRecheckWinIntegration?.Invoke(); }

        public static void FireUpdateIsAvailable() { OnUpdateIsAvailable?.Invoke(); }

        public static void FireLicenseStateSavedAndReady() { OnLicenseStateSavedAndReady?.Invoke(); }

        /// <summary>wizardType is a ProjectType or WizardCatalogType name, "IC" or "License".</summary>
        public static void FireWizardChanged(string wizardType) { OnWizardChanged?.Invoke(wizardType); }

        public static void FireWizardClosed(string wizardType) { OnWizardClosed?.Invoke(wizardType); }

        public static void FireMenuSizeChanged(MenuSize menuSize) { OnMenuSizeChanged?.Invoke(menuSize); }

        public static void FireNetworkDevicePageChanged(NetworkDevice device) { OnNetworkDevicePageChanged?.Invoke(device); }

        public static void FireNetworkDevicePageClosed(NetworkDevice device) { OnNetworkDevicePageClosed?.Invoke(device); }
    }
}

using System;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// The wizard events: leaving a wizard's panel and the results of wizards that create an image.
    /// </summary>
    public static partial class EventAggregator
    {
        public static event Action<DTWizardBase> OnHideWizardPanel;
        public static event Action<DTWizardBase> OnWizardTabMoveBack;

        /// <summary>The wizard, whether it was cancelled, and the engine's result (0 = success).</summary>
        public static event Action<DTWizardBase, bool, int> OnWritableRomCreationFinished;

        /// <summary>The created container's path and the engine's result (0 = success).</summary>
        public static event Action<string, int> OnCreateTrueCryptFinished;
        public static event Action<string, int> OnCreateVHDFinished;

        public static void FireHideWizardPanel(DTWizardBase wizard) { OnHideWizardPanel?.Invoke(wizard); }

        public static void FireWizardTabMoveBack(DTWizardBase wizard) { OnWizardTabMoveBack?.Invoke(wizard); }

        public static void FireWritableRomCreationFinished(DTWizardBase wizard, bool cancelled, int result) { OnWritableRomCreationFinished?.Invoke(wizard, cancelled, result); }
    }
}

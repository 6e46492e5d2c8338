using System;
using System.Collections.Generic;
using System.Threading;
using EngineLib;
using JalraLia.NET.Common.Licensing;
using JalraLia.NET.Common.Licensing.ComStructures;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Licensing;
using DotNetCommon.Utils;

namespace DotNetCommon.License
{
    /// <summary>
    /// Asks the engine for the licence state and keeps the features of the last answer. Nothing
    /// here activates a feature: the answer is the engine's.
    /// </summary>
    public class LicenseChecker
    {
        private readonly object _lock = new object();
        private Dictionary<string, Feature> _features = new Dictionary<string, Feature>();

        /// <summary>
        /// Raised on the main thread with each licence answer, before the features are shown.
        /// </summary>
        public event Action<TCheckingResultInfo> PreCheckActivationResult;

        /// <summary>
        /// Called on the main thread when an update check has ended.
        /// </summary>
        public Action PreEndCheckUpdate;

        public bool IsUpdateAvailable { get; private set; }

        /// <summary>
        /// The licence server's message from the last update check, or why the check failed.
        /// </summary>
        public string UpdateCheckMessage { get; private set; }

        /// <summary>
        /// Checks the licence on a worker thread; the answer arrives through PreCheckActivationResult.
        /// </summary>
        public void CheckLicenseAsync()
        {
            SynchronizationContext caller = SynchronizationContext.Current;
            new Thread(() => CheckLicense(TCheckType.Regular, caller)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Checks the licence now; PreCheckActivationResult is raised on this thread.
        /// </summary>
        public TCheckingResultInfo CheckLicense(TCheckType checkType)
        {
            return CheckLicense(checkType, null);
        }

        private TCheckingResultInfo CheckLicense(TCheckType checkType, SynchronizationContext caller)
        {
            TCheckingResultInfo result;
            EngineHelper.DaemonEngine.CheckActivation(checkType, out result);
            ReadFeatures(result);
            RunOn(caller, () =>
            {
                if (PreCheckActivationResult != null)
                    PreCheckActivationResult(result);
                // The features of this answer are kept: the main window checks the shell
                // integration again.
                EventAggregator.FireLicenseStateSavedAndReady();
            });
            return result;
        }

        /// <summary>
        /// Runs action on the caller's thread (the window's, when the check was started there), or
        /// here when the caller had no synchronization context.
        /// </summary>
        private static void RunOn(SynchronizationContext caller, Action action)
        {
            if (caller != null)
                caller.Post(state => action(), null);
            else
                action();
        }

        /// <summary>
        /// Asks the licence server whether a newer version is out; the licence page hears the end
        /// through PreEndCheckUpdate.
        /// </summary>
        public void CheckForUpdate()
        {
            SynchronizationContext caller = SynchronizationContext.Current;
            new Thread(() =>
            {
                var result = new LicenseCheckResult();
                try
                {
                    bool answered = JalraLiaLibImports.CheckForUpdate(ref result);
                    IsUpdateAvailable = answered && result.NewVersionAvailable != 0;
                    UpdateCheckMessage = result.Message;
                }
                catch (Exception ex)
                {
                    // The licence library is the product's native part; without it there is no
                    // answer and no update.
                    Tracer.TraceException(ex, nameof(CheckForUpdate));
                    IsUpdateAvailable = false;
                    UpdateCheckMessage = ex.Message;
                }
                RunOn(caller, () =>
                {
                    if (IsUpdateAvailable)
                        EventAggregator.FireUpdateIsAvailable();
                    if (PreEndCheckUpdate != null)
                        PreEndCheckUpdate();
                });
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Asks the licence server to start the trial of a feature, then reads the licence again.
        /// </summary>
        public void ActivateTrial(string featureId)
        {
            var result = new LicenseCheckResult();
            try
            {
                JalraLiaLibImports.ActivateTrialFeature(featureId, ref result);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, nameof(ActivateTrial));
            }
            CheckLicense(TCheckType.Regular);
        }

        /// <summary>
        /// The feature as the last answer gave it; one the answer did not list is not activated and
        /// has no trial.
        /// </summary>
        public Feature GetFeature(string featureId)
        {
            lock (_lock)
            {
                Feature feature;
                if (featureId != null && _features.TryGetValue(featureId, out feature))
                    return feature;
            }
            return new Feature(featureId, FeatureLicenseStatus.flsNotActivated, 0);
        }

        public List<Feature> GetFeatures()
        {
            lock (_lock)
            {
                return new List<Feature>(_features.Values);
            }
        }

        private void ReadFeatures(TCheckingResultInfo result)
        {
            var features = new Dictionary<string, Feature>();
            for (int i = 0; i < result.FeaturesCount && result.FeaturesStates != null && i < result.FeaturesStates.Length; i++)
            {
                string id = DSUtils.GetStringFromUshortArray(result.FeaturesStates[i].pszFeatureId);
                features[id] = new Feature(id, result.FeaturesStates[i].licenseStatus, result.FeaturesStates[i].TrialDaysLeft);
            }
            lock (_lock)
            {
                _features = features;
            }
        }
    }
}

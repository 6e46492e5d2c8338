using System;
using System.Linq;
using DotNetCommon.App;
using DotNetCommon.License;
using DotNetCommon.Utils;
using EngineLib;
using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    // The engine is process-wide: the tests that replace it run one at a time.
    [Collection("Engine")]
    public class ClientStartTests
    {
        // Only the first FeaturesCount states of the answer count; a trial counts as activated and
        // a feature that is not activated can be tried while it has days left.
        [Fact]
        public void LicenceGate_ReadsTheFeatureStatesOfTheAnswer()
        {
            var previous = EngineHelper.DaemonEngine;
            EngineHelper.DaemonEngine = new AnsweringEngine(
                new TCheckingResultInfo
                {
                    FeaturesCount = 2,
                    FeaturesStates = new[]
                    {
                        State("catch", FeatureLicenseStatus.flsTrial, 10),
                        State("win-integration", FeatureLicenseStatus.flsNotActivated, 7),
                        State("hidden", FeatureLicenseStatus.flsActivated, 0)
                    }
                });
            try
            {
                var checker = new LicenseChecker();
                checker.CheckLicense(TCheckType.Regular);

                Assert.True(checker.GetFeature("catch").IsActivated);
                Assert.False(checker.GetFeature("catch").CanBeTrial);
                Assert.False(checker.GetFeature("win-integration").IsActivated);
                Assert.True(checker.GetFeature("win-integration").CanBeTrial);
                Assert.False(checker.GetFeature("hidden").IsActivated);
                Assert.Equal(new[] { "catch", "win-integration" }, checker.GetFeatures().Select(f => f.Id).OrderBy(id => id));
            }
            finally
            {
                EngineHelper.DaemonEngine = previous;
            }
        }

        // The licence answer is announced once its features are kept: the main window checks the
        // shell integration again on it (OnLicenseStateSavedAndReady).
        [Fact]
        public void LicenceCheck_AnnouncesTheSavedState()
        {
            int announced = 0;
            Action count = () => announced++;
            EventAggregator.OnLicenseStateSavedAndReady += count;
            try
            {
                new LicenseChecker().CheckLicense(TCheckType.Regular);
            }
            finally
            {
                EventAggregator.OnLicenseStateSavedAndReady -= count;
            }
            Assert.Equal(1, announced);
        }

        // The admin operations run in this process; without the shell extension beside the
        // program the registration fails and the recorded state stays as it was.
        [Fact]
        public void AdminOperations_ShellExtensionRegistrationFailsWithoutTheExtension()
        {
            RegistryHelper.SetValue("Config", "ShellExtensionsRegistered", false);
            var decider = new AdminOperationsDecider();

            Assert.False(decider.RegisterShellExtensions(true));
            Assert.False(RegistryHelper.GetBool("Config", "ShellExtensionsRegistered", false));
        }

        private static TFeatureState State(string id, FeatureLicenseStatus status, int trialDays)
        {
            return new TFeatureState { pszFeatureId = id.Select(c => (ushort)c).ToArray(), licenseStatus = status, TrialDaysLeft = trialDays };
        }

        private class AnsweringEngine : IEngine
        {
            private readonly TCheckingResultInfo _answer;
            public AnsweringEngine(TCheckingResultInfo answer) { _answer = answer; }
            public event Action<string> ImageMountStateChanged;
            public IImageCatalog GetImageCatalog() { return null; }
            public ILanguageManager GetLanguageManager() { return null; }
            public IFileAssociationManager GetFileAssociationManager() { return null; }
            public void CheckActivation(TCheckType checkType, out TCheckingResultInfo result) { result = _answer; }
            public void MountImage(string imagePath) { }
            public void UnmountImage(string imagePath) { }
            public bool IsImageMounted(string imagePath) { return false; }
        }
    }
}

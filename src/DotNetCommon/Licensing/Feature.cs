using System.Collections.Generic;
using EngineLib;

namespace DotNetCommon.Licensing
{
    /// <summary>
    /// One licensed feature as the engine reported it.
    /// </summary>
    public class Feature
    {
        private static readonly Dictionary<string, string> BigNames = new Dictionary<string, string>
        {
            { "catch", "Catch!" },
            { "win-integration", "Windows Integration" }
        };

        public Feature(string id, FeatureLicenseStatus status, int trialDaysLeft)
        {
            Id = id;
            Status = status;
            TrialDaysLeft = trialDaysLeft;
        }

        public string Id { get; private set; }
        public FeatureLicenseStatus Status { get; private set; }
        public int TrialDaysLeft { get; private set; }

        public bool IsActivated
        {
            get { return Status != FeatureLicenseStatus.flsNotActivated; }
        }

        /// <summary>
        /// A feature can be tried while it is not activated and has trial days left.
        /// </summary>
        public bool CanBeTrial
        {
            get { return Status == FeatureLicenseStatus.flsNotActivated && TrialDaysLeft > 0; }
        }

        /// <summary>
        /// The feature's name as the licence page and the trial prompts show it.
        /// </summary>
        public string GetBigName()
        {
            string name;
            return Id != null && BigNames.TryGetValue(Id, out name) ? name : Id;
        }
    }
}

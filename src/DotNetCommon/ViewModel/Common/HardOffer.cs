namespace DotNetCommon.ViewModel.Common
{
    /// <summary>
    /// A feature offered for a trial: its licence id.
    /// </summary>
    public class HardOffer
    {
        public string Id { get; set; }

        public string Name
        {
            get { return BaseApp.GetFeatureByGUID(Id).GetBigName(); }
        }
    }
}

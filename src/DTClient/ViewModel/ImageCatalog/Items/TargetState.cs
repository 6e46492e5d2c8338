namespace DTClient.ViewModel.ImageCatalog.Items
{
    /// <summary>
    /// Whether an iSCSI server's targets are connected.
    /// </summary>
    public enum TargetState
    {
        Disconnected,
        Connected
    }
}

namespace DTClient.ViewModel.ImageCatalog.Base
{
    /// <summary>
    /// What a catalog entry belongs to: the image catalog (its folders and images), a plain tree
    /// folder, the RU list, the iSCSI servers or the backup tasks.
    /// </summary>
    public enum ItemType
    {
        IC,
        Folder,
        RU,
        ISCSI,
        Backup
    }
}

using DTClient.ViewModel.ImageCatalog.Items.Base;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    /// <summary>
    /// A backup task of this computer, edited by the backup wizard from its first page.
    /// </summary>
    public class BackupItem : BaseBackupItem
    {
    }
}

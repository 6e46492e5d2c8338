using System.IO;
using DotNetCommon.Utils;
using EngineLib;

namespace DTClient.MainWindow
{
    public partial class DTLiteUltraWizardHost
    {
        /// <summary>
        /// A TrueCrypt container was created: on success (0) it is added to the image catalog.
        /// </summary>
        private void EventAggregator_OnCreateTrueCryptSucceded(string imagePath, int result)
        {
            AddCreatedImageToCatalog(imagePath, result);
        }

        /// <summary>
        /// A virtual hard disk was created: on success (0) it is added to the image catalog.
        /// </summary>
        private void EventAggregator_OnCreateVHDSucceded(string imagePath, int result)
        {
            AddCreatedImageToCatalog(imagePath, result);
        }

        /// <summary>
        /// Adds the file to the catalog's root under its file name, unless the catalog has it.
        /// </summary>
        private static void AddCreatedImageToCatalog(string imagePath, int result)
        {
            if (result != 0 || string.IsNullOrEmpty(imagePath))
                return;
            ITreeItems items;
            EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out items);
            ITreeItem item;
            items.FindItem(imagePath, FieldType.ftFileName, out item);
            if (item != null)
                return;
            string unique;
            items.GetUniqueName(Path.GetFileNameWithoutExtension(imagePath), out unique);
            items.AddImage(imagePath, out item);
            item.Name = unique;
        }
    }
}

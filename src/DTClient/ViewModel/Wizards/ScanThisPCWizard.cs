using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using DotNetCommon;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.MainWindow;
using DTClient.ViewModel.ImageCatalog;
using DTClient.ViewModel.Wizards.Pages;

namespace DTClient.ViewModel.Wizards
{
    /// <summary>
    /// Scan this PC (the Add Images tile): its one page picks the folders and image types; Scan
    /// searches them in the background and adds the images found to the image catalog.
    /// </summary>
    public class ScanThisPCWizard : DTWizardBase
    {
        public ScanThisPCWizard() : base(ProjectType.ImageCatalogAddItem)
        {
        }

        protected override bool OnNext(WizardPageViewAndModel page)
        {
            var scanPage = (ScanThisPCVM)page.Model;
            var manager = EngineHelper.DaemonEngine.GetFileAssociationManager();
            var extensions = new List<string>();
            foreach (var extension in scanPage.ExtensionPage.ImageExtensions.Where(e => e.Checked))
            {
                string name;
                manager.FileAssociationToString(extension.FileType, out name);
                extensions.Add(name);
            }
            // Taken here, so the page's list may change while the scan runs.
            List<ScanFolder> folders = scanPage.ScanFoldersCollection.ToList();
            bool includeSubFolders = scanPage.IsIncludeSubFolders;
            bool includeSystemFolders = scanPage.IsIncludeSysFolders;

            Task.Run(() => ScanFolderList.FindImages(folders, extensions, includeSubFolders, includeSystemFolders))
                .ContinueWith(scan =>
                {
                    if (scan.Result.Count == 0)
                        return;
                    var fileNames = new StringCollection();
                    fileNames.AddRange(scan.Result.ToArray());
                    CatalogListViewModel.Instance.AddImagesIC(fileNames);
                    DTLiteUltraMainWindowVM.Instance.ShowImageCatalog();
                }, TaskScheduler.FromCurrentSynchronizationContext());
            return true;
        }
    }
}

using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.ViewModel.Wizards
{
    /// <summary>
    /// The wizard that creates a writable virtual disc image; its choices are in WritableRomVM.
    /// </summary>
    public class WritebleROMWizard : DTWizardBase
    {
        public WritebleROMWizard() : base(ProjectType.VirtualWritableROM)
        {
            WritableRomVM = new WritableRomVM();
        }

        public WritableRomVM WritableRomVM { get; private set; }
    }

    /// <summary>
    /// The writable image's file, the name it gets in the image catalog and whether it is added
    /// there once created.
    /// </summary>
    public class WritableRomVM : NotifyPropertyChangedObject
    {
        public string ImagePath { get; set; }
        public string ImageNameInIC { get; set; }
        public bool ShouldAddImageToIC { get; set; } = true;
    }
}

// Stand-in for the engine's COM type library (EngineLib): the interfaces, enums and structs the
// client uses. The engine itself cannot be had here; InMemoryEngine is the plain class made in its place.
// File types are FileAssociation.SupportedFileType (the same members the engine's enum has).
using System;
using FileAssociation;

namespace EngineLib
{
    public enum TCheckType
    {
        Regular
    }

    public enum FeatureLicenseStatus
    {
        flsNotActivated,
        flsTrial,
        flsActivated
    }

    /// <summary>One feature's licence state; pszFeatureId is the id as UTF-16 code units.</summary>
    public struct TFeatureState
    {
        public ushort[] pszFeatureId;
        public FeatureLicenseStatus licenseStatus;
        public int TrialDaysLeft;
    }

    public struct TCheckingResultInfo
    {
        public int FeaturesCount;
        public TFeatureState[] FeaturesStates;
    }

    public enum FieldType
    {
        ftName,
        ftFileName
    }

    public enum BoxArtImageSource
    {
        typeDefault,
        typeCustom
    }

    public enum BoxArtImagePosition
    {
        posFit,
        posStretch
    }

    public interface ILanguage
    {
        string GetName();
        string GetNativeName();
    }

    public interface ILanguageManager
    {
        int GetLanguagesCount();
        ILanguage GetLanguageByIdx(int index);
        ILanguage GetActiveLanguage();
        void SetActiveLanguage(ILanguage language);
    }

    public interface IFileAssociationManager
    {
        /// <summary>1 when the type is associated with the program, otherwise 0.</summary>
        int IsFileAssociated(SupportedFileType fileType);
        void FileAssociationToString(SupportedFileType fileType, out string extension);
        void SetFileAssociation(SupportedFileType fileType, int enable);
    }

    public interface IImageInfo
    {
        string Path { get; set; }
        bool IsVirtualBurner { get; set; }
        /// <summary>File size in bytes, read by Validate.</summary>
        long Size { get; }
        /// <summary>False when Validate found no file at Path (an orphaned catalog entry).</summary>
        bool IsValid { get; }
        BoxArtImageSource BoxArtSource { get; set; }
        BoxArtImagePosition BoxArtPosition { get; set; }
        string BoxArtPath { get; set; }
        void Validate();
    }

    public interface ITreeItem
    {
        string Name { get; set; }
        bool IsFolder { get; }
        void GetImageInfo(out IImageInfo info);
        /// <summary>The items of a folder; null for an image.</summary>
        void GetChildren(out ITreeItems items);
    }

    public interface ITreeItems
    {
        int Count { get; }
        ITreeItem GetItem(int index);
        /// <summary>Searches this level and the folders below it; null when nothing matches.</summary>
        void FindItem(string value, FieldType field, out ITreeItem item);
        /// <summary>name, or name with " (2)", " (3)"... when this level already holds it.</summary>
        void GetUniqueName(string name, out string unique);
        void AddFolder(string name, out ITreeItem folder);
        void AddImage(string path, out ITreeItem item);
        void RemoveItem(ITreeItem item);
    }

    public interface IImageCatalog
    {
        void GetRootFolder(out ITreeItems items);
        /// <summary>Adds a new empty image entry to the root and returns it in item.</summary>
        void AddItem(ref ITreeItem item);
    }

    public interface IEngine
    {
        IImageCatalog GetImageCatalog();
        ILanguageManager GetLanguageManager();
        IFileAssociationManager GetFileAssociationManager();
        void CheckActivation(TCheckType checkType, out TCheckingResultInfo result);
        void MountImage(string imagePath);
        void UnmountImage(string imagePath);
        bool IsImageMounted(string imagePath);
        /// <summary>Raised with the image path after it is mounted or unmounted.</summary>
        event Action<string> ImageMountStateChanged;
    }
}

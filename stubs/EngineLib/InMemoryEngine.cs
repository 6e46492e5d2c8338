// Stand-in for the engine's COM object: the program creates this plain class in its place. The
// image catalog, mount state and languages live in memory; file associations are the registry's,
// through FileAssociation.FileAssociationManager. The licence side always answers "not activated,
// no trial": nothing here activates a feature.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FileAssociation;

namespace EngineLib
{
    public class InMemoryEngine : IEngine
    {
        /// <summary>The licensed features the program asks about.</summary>
        public static readonly string[] FeatureIds = { "win-integration", "catch" };

        private readonly ImageCatalog _catalog = new ImageCatalog();
        private readonly LanguageManager _languages = new LanguageManager();
        private readonly EngineFileAssociationManager _associations = new EngineFileAssociationManager();
        private readonly HashSet<string> _mounted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public event Action<string> ImageMountStateChanged;

        public IImageCatalog GetImageCatalog() { return _catalog; }

        public ILanguageManager GetLanguageManager() { return _languages; }

        public IFileAssociationManager GetFileAssociationManager() { return _associations; }

        public void CheckActivation(TCheckType checkType, out TCheckingResultInfo result)
        {
            result = new TCheckingResultInfo
            {
                FeaturesCount = FeatureIds.Length,
                FeaturesStates = FeatureIds.Select(id => new TFeatureState
                {
                    pszFeatureId = id.Select(c => (ushort)c).ToArray(),
                    licenseStatus = FeatureLicenseStatus.flsNotActivated,
                    TrialDaysLeft = 0
                }).ToArray()
            };
        }

        public void MountImage(string imagePath)
        {
            if (!File.Exists(imagePath))
                throw new COMException("Image not found: " + imagePath);
            lock (_mounted)
            {
                if (!_mounted.Add(imagePath))
                    return;
            }
            ImageMountStateChanged?.Invoke(imagePath);
        }

        public void UnmountImage(string imagePath)
        {
            lock (_mounted)
            {
                if (!_mounted.Remove(imagePath))
                    return;
            }
            ImageMountStateChanged?.Invoke(imagePath);
        }

        public bool IsImageMounted(string imagePath)
        {
            lock (_mounted) return _mounted.Contains(imagePath);
        }
    }

    internal class ImageInfo : IImageInfo
    {
        public string Path { get; set; }
        public bool IsVirtualBurner { get; set; }
        public long Size { get; private set; }
        public bool IsValid { get; private set; }
        public BoxArtImageSource BoxArtSource { get; set; }
        public BoxArtImagePosition BoxArtPosition { get; set; }
        public string BoxArtPath { get; set; }

        public void Validate()
        {
            IsValid = !string.IsNullOrEmpty(Path) && File.Exists(Path);
            Size = IsValid ? new FileInfo(Path).Length : 0;
        }
    }

    internal class TreeItem : ITreeItem
    {
        private readonly ImageInfo _info;
        private readonly TreeItems _children;

        public TreeItem(string name, bool isFolder)
        {
            Name = name;
            IsFolder = isFolder;
            if (isFolder)
                _children = new TreeItems();
            else
                _info = new ImageInfo();
        }

        public string Name { get; set; }
        public bool IsFolder { get; }

        public void GetImageInfo(out IImageInfo info) { info = _info; }

        public void GetChildren(out ITreeItems items) { items = _children; }
    }

    internal class TreeItems : ITreeItems
    {
        private readonly List<TreeItem> _items = new List<TreeItem>();

        public int Count { get { return _items.Count; } }

        public ITreeItem GetItem(int index) { return _items[index]; }

        public void FindItem(string value, FieldType field, out ITreeItem item)
        {
            item = null;
            foreach (var child in _items)
            {
                if (child.IsFolder)
                {
                    ITreeItems sub;
                    child.GetChildren(out sub);
                    sub.FindItem(value, field, out item);
                }
                else if (Matches(child, value, field))
                {
                    item = child;
                }
                if (item != null)
                    return;
            }
        }

        private static bool Matches(TreeItem item, string value, FieldType field)
        {
            if (field == FieldType.ftName)
                return string.Equals(item.Name, value, StringComparison.OrdinalIgnoreCase);
            IImageInfo info;
            item.GetImageInfo(out info);
            return string.Equals(info.Path, value, StringComparison.OrdinalIgnoreCase);
        }

        public void GetUniqueName(string name, out string unique)
        {
            string candidate = name;
            for (int i = 2; _items.Any(t => string.Equals(t.Name, candidate, StringComparison.OrdinalIgnoreCase)); i++)
                candidate = name + " (" + i + ")";
            unique = candidate;
        }

        public void AddFolder(string name, out ITreeItem folder)
        {
            var item = new TreeItem(name, true);
            _items.Add(item);
            folder = item;
        }

        public void AddImage(string path, out ITreeItem item)
        {
            string unique;
            GetUniqueName(System.IO.Path.GetFileNameWithoutExtension(path), out unique);
            var added = new TreeItem(unique, false);
            IImageInfo info;
            added.GetImageInfo(out info);
            info.Path = path;
            info.Validate();
            _items.Add(added);
            item = added;
        }

        public void RemoveItem(ITreeItem item)
        {
            _items.Remove(item as TreeItem);
        }

        internal TreeItem AddEmpty()
        {
            var item = new TreeItem("", false);
            _items.Add(item);
            return item;
        }
    }

    internal class ImageCatalog : IImageCatalog
    {
        private readonly TreeItems _root = new TreeItems();

        public void GetRootFolder(out ITreeItems items) { items = _root; }

        public void AddItem(ref ITreeItem item) { item = _root.AddEmpty(); }
    }

    internal class Language : ILanguage
    {
        private readonly string _name;
        private readonly string _nativeName;

        public Language(string name, string nativeName)
        {
            _name = name;
            _nativeName = nativeName;
        }

        public string GetName() { return _name; }

        public string GetNativeName() { return _nativeName; }
    }

    internal class LanguageManager : ILanguageManager
    {
        // The stand-in ships one language file, English (see JalraLia.NET.Common.Localization).
        private readonly List<ILanguage> _languages = new List<ILanguage> { new Language("English", "English") };
        private ILanguage _active;

        public LanguageManager() { _active = _languages[0]; }

        public int GetLanguagesCount() { return _languages.Count; }

        public ILanguage GetLanguageByIdx(int index) { return _languages[index]; }

        public ILanguage GetActiveLanguage() { return _active; }

        public void SetActiveLanguage(ILanguage language)
        {
            if (!_languages.Contains(language))
                throw new ArgumentException("Unknown language");
            _active = language;
        }
    }

    internal class EngineFileAssociationManager : IFileAssociationManager
    {
        public int IsFileAssociated(SupportedFileType fileType)
        {
            return FileAssociationManager.IsFileTypeAssociated(fileType) ? 1 : 0;
        }

        public void FileAssociationToString(SupportedFileType fileType, out string extension)
        {
            FileAssociationManager.ToString(fileType, out extension);
        }

        public void SetFileAssociation(SupportedFileType fileType, int enable)
        {
            // The association opens files with the agent installed beside the program.
            FileAssociationManager.SetInstallPath(AppDomain.CurrentDomain.BaseDirectory);
            FileAssociationManager.SetFileDescriptionString("Disc image");
            FileAssociationManager.SwitchFileAssociation(fileType, enable != 0);
        }
    }
}

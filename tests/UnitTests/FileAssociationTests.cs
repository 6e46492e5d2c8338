using FileAssociation;
using Microsoft.Win32;
using Xunit;

namespace UnitTests
{
    public class FileAssociationTests
    {
        /// <summary>
        /// The class every association writes under the extension is the product name with spaces
        /// turned to dots, and each test compares against it.
        /// </summary>
        private static readonly string ProgId = DTEngine.DTVersion.PRODUCT_NAME.Replace(' ', '.');

        /// <summary>
        /// Gives the default value of the extension's key under HKCR, or null when the key or its
        /// value is absent.
        /// </summary>
        private static string ClassOf(string ext) =>
            Registry.ClassesRoot.OpenSubKey(ext)?.GetValue("")?.ToString();

        [Fact]
        public void AssociatesQueriesAndRestores()
        {
            // .mds has no paired type, and another program holds it at first.
            Registry.ClassesRoot.DeleteSubKeyTree(ProgId, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.mds", false);
            // Our class and the per-user FileExts entry were just removed so earlier runs don't
            // leak in, and another class is set here so a restore has something to return to.
            using (var key = Registry.ClassesRoot.CreateSubKey(".mds"))
                key.SetValue("", "Other.Program");
            FileAssociationManager.SetInstallPath(@"C:\Program Files\DT");
            FileAssociationManager.SetFileDescriptionString("Disc image");

            Assert.False(FileAssociationManager.IsFileTypeAssociated(SupportedFileType.sftMDS));
            Assert.True(FileAssociationManager.SetNewFileAssociation(SupportedFileType.sftMDS));
            Assert.True(FileAssociationManager.IsFileTypeAssociated(SupportedFileType.sftMDS));
            Assert.Equal(ProgId, ClassOf(".mds"));
            // The executable path and %1 are both quoted, so paths containing spaces reach the
            // command as single arguments.
            Assert.Equal("\"C:\\Program Files\\DT\\DTAgent.exe\" -shellmount \"%1\"",
                Registry.ClassesRoot.OpenSubKey(ProgId + @"\shell\open\command").GetValue(""));
            // A second association while we already hold the extension reports false.
            Assert.False(FileAssociationManager.SetNewFileAssociation(SupportedFileType.sftMDS)); // already ours

            // Restoring puts back the class held before our association, and reports true only
            // while the extension is ours.
            Assert.True(FileAssociationManager.SetOldFileAssociation(SupportedFileType.sftMDS));
            Assert.Equal("Other.Program", ClassOf(".mds"));
            Assert.False(FileAssociationManager.IsFileTypeAssociated(SupportedFileType.sftMDS));
            Assert.True(FileAssociationManager.IsSavedDTAssoc("MDS"));

            Assert.False(FileAssociationManager.SetOldFileAssociation(SupportedFileType.sftMDS)); // not ours now
            Assert.False(FileAssociationManager.IsSavedDTAssoc("mds"));
        }

        [Fact]
        public void AnotherProgramsUserChoiceHidesOurClass()
        {
            const string fileExts = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.cue";
            Registry.CurrentUser.DeleteSubKeyTree(fileExts, false);
            Registry.ClassesRoot.DeleteSubKeyTree(".cue", false);
            Assert.True(FileAssociationManager.SetNewFileAssociation(SupportedFileType.sftCUE));
            // A UserChoice under FileExts outranks the HKCR class, and the test expects
            // IsFileTypeAssociated to honour it.
            using (var key = Registry.CurrentUser.CreateSubKey(fileExts + @"\UserChoice"))
                key.SetValue("Progid", "Other.Player");

            Assert.False(FileAssociationManager.IsFileTypeAssociated(SupportedFileType.sftCUE));

            // Associating again drops the user's choice.
            FileAssociationManager.SetNewFileAssociation(SupportedFileType.sftCUE);
            // Associating again deletes the UserChoice key outright rather than rewriting its
            // Progid.
            Assert.Null(Registry.CurrentUser.OpenSubKey(fileExts + @"\UserChoice"));
            Assert.True(FileAssociationManager.IsFileTypeAssociated(SupportedFileType.sftCUE));
        }

        [Theory]
        [InlineData("ISO", true, SupportedFileType.sftISO)]
        [InlineData("ape", false, SupportedFileType.sftMDS)] // a type with no extension here
        public void ExtensionsMapToTypes(string ext, bool known, SupportedFileType expected)
        {
            // An unknown extension gives false and leaves the type as sftMDS, which is what the
            // "ape" row expects.
            Assert.Equal(known, FileAssociationManager.ToFileType(ext, out var type));
            Assert.Equal(expected, type);
            // ToString gives the extension in lower case, so "ISO" comes back as "iso".
            Assert.Equal(known, FileAssociationManager.ToString(type, out var back) && back == ext.ToLower());
        }
    }
}

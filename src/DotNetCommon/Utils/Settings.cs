using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// Client settings read from the registry: the custom folders (Config\CustomFolders) and the
    /// encrypted strings behind BaseApp.settings.
    /// </summary>
    public static class Settings
    {
        /// <summary>The key (UTF-16 text) the proxy password is encrypted with.</summary>
        public static readonly byte[] CRYPT_KEY = Encoding.Unicode.GetBytes("ConnectionSettingsKey");

        private const string CustomFoldersNamespace = "Config\\CustomFolders";

        public static bool IsCustomFoldersChecked
        {
            get { return RegistryHelper.GetBool(CustomFoldersNamespace, "CustomFoldersEnabled", false); }
        }

        public static string ImagesCustomFolder
        {
            get { return GetCustomFolder("Images", "Images"); }
        }

        public static string VHDCustomFolder
        {
            get { return GetCustomFolder("VHD", "VHD"); }
        }

        public static string TCCustomFolder
        {
            get { return GetCustomFolder("TC", "TrueCrypt"); }
        }

        public static string VirtualBurnerCustomFolder
        {
            get { return GetCustomFolder("VirtualBurner", "Virtual Burner"); }
        }

        // An unset folder defaults to a folder of that name in the user's documents.
        private static string GetCustomFolder(string name, string defaultFolder)
        {
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return RegistryHelper.GetString(CustomFoldersNamespace, name, Path.Combine(documents, defaultFolder));
        }

        /// <summary>
        /// The value stored by SetEncryptedString, decrypted with key; defValue when it is absent
        /// or is not readable cipher text.
        /// </summary>
        public static string GetDecryptedString(string name, string nameSpace, string defValue, string key)
        {
            string stored = RegistryHelper.GetString(nameSpace, name, null);
            if (string.IsNullOrEmpty(stored))
                return defValue;
            try
            {
                byte[] data = Convert.FromBase64String(stored);
                using (Aes aes = CreateAes(key))
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    if (data.Length <= iv.Length)
                        return defValue;
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (FormatException)
            {
                return defValue;
            }
            catch (CryptographicException)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Stores value AES-encrypted with key (a fresh IV each time, kept before the cipher text)
        /// as Base64 text.
        /// </summary>
        public static void SetEncryptedString(string name, string nameSpace, string value, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(value ?? "");
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] data = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(data, 0);
                    cipher.CopyTo(data, aes.IV.Length);
                    RegistryHelper.SetString(nameSpace, name, Convert.ToBase64String(data));
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}

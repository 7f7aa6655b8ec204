using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// File, network and hash helpers of the bundle manager. Encrypted text is the UTF-8 bytes
    /// XORed with the bytes of GetEncriptionKey (repeated), in Base64; the list files are written
    /// the same way.
    /// </summary>
    public abstract class AssetBundlesUtilsAbstract
    {
        public abstract string GetEncriptionKey();

        public string StringEncrypt(string text)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
        }

        public string StringDecrypt(string text)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text)));
        }

        byte[] Xor(byte[] data)
        {
            byte[] key = Encoding.UTF8.GetBytes(GetEncriptionKey());
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= key[i % key.Length];
            }
            return data;
        }

        /// <summary>
        /// Empty when the file does not exist.
        /// </summary>
        public string LoadStringFromFile(string location, string fileName, bool bDecrypt)
        {
            string path = Path.Combine(location, fileName);
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            string text = File.ReadAllText(path);
            return bDecrypt ? StringDecrypt(text) : text;
        }

        public void SaveStringToFile(bool bEncrypt, string location, string fileName, string text)
        {
            File.WriteAllText(Path.Combine(location, fileName), bEncrypt ? StringEncrypt(text) : text);
        }

        public void CreateDirectory(string location)
        {
            Directory.CreateDirectory(location);
        }

        /// <summary>
        /// Deletes the folder and all it holds. bGiveBackSpace: whether the freed space must be
        /// reported to the device; nothing here needs it.
        /// </summary>
        public void DeleteDirectory(string location, bool bGiveBackSpace)
        {
            if (Directory.Exists(location))
            {
                Directory.Delete(location, true);
            }
        }

        public void DeleteFile(string fullPath)
        {
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// Free bytes on the drive holding persistentDataPath.
        /// </summary>
        public ulong GetAvailableSpace()
        {
            return (ulong)new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace;
        }

        public bool InternetReachability()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool InternetReachabilityViaMobileData()
        {
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }

        /// <summary>
        /// The response code reported when there is no network: no answer came at all.
        /// </summary>
        public int NoInternetReachabilityErrorCode()
        {
            return 0;
        }

        public bool IsResponseCodeOK(long responseCode)
        {
            return responseCode >= 200 && responseCode < 300;
        }

        /// <summary>
        /// Lower-case hex MD5 of the file; empty when the file does not exist.
        /// </summary>
        public string GetFileMD5(string fullPath)
        {
            if (!File.Exists(fullPath))
            {
                return string.Empty;
            }
            return ToHex(MD5.HashData(File.ReadAllBytes(fullPath)));
        }

        public string GetStringMD5(string text)
        {
            return ToHex(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        static string ToHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}

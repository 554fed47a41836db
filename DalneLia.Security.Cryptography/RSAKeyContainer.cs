using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalneLia.Security.Cryptography
{
    /// <summary>
    /// A named RSA key, created on first use and found again by every later instance and run.
    /// CSP key containers work only on Windows, so the key is kept under the user's local
    /// application data, in a file named by the container.
    /// </summary>
    public class RSAKeyContainer : IEncryptor
    {
        private readonly string _containerName;

        private RSA _rsa;

        public RSAKeyContainer(string containerName)
        {
            _containerName = containerName;
        }

        /// <summary>SHA-256, PKCS#1, over the UTF-16 text; the signature is Base64.</summary>
        public string Sign(string plainText)
        {
            return Convert.ToBase64String(GetKey().SignData(Encoding.Unicode.GetBytes(plainText), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        public bool Verify(string plainText, string cipher)
        {
            return GetKey().VerifyData(Encoding.Unicode.GetBytes(plainText), Convert.FromBase64String(cipher), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        private RSA GetKey()
        {
            if (_rsa != null)
            {
                return _rsa;
            }

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DalneLia", "KeyContainers");
            var keyPath = Path.Combine(folder, _containerName + ".xml");
            var rsa = RSA.Create(2048);
            if (File.Exists(keyPath))
            {
                rsa.FromXmlString(File.ReadAllText(keyPath));
            }
            else
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(keyPath, rsa.ToXmlString(true));
            }

            _rsa = rsa;
            return _rsa;
        }
    }
}

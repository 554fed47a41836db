using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace DalneLia.Security.Cryptography
{
    public class RSAEncryptor : IEncryptor
    {
        private string publicKey = "<RSAKeyValue><Modulus>0Ocf2ZcKSmECVLhRA9VOh987eVdrwswEPwcKk4vwVs62xv/9YE5SCBp9SJA+7UOk/GVveWWx1Xn9ucfiCYWbKhuiBtB2HQOCqQgYHvHY0H47NvOIiJeeE+/ry+usRGnskFDxf5zGRBM6t1cBe4KZ5QRwyFJ+/+E6uv5B30wtpKE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private string rsaKey = "<RSA_PRIVATE_KEY_XML_PLACEHOLDER>";

        RSACryptoServiceProvider rsa;

        public RSAEncryptor()
        {
        }

        /// <summary>
        /// Uses the given key XML instead of the embedded one: a public key verifies only, a
        /// private key also signs.
        /// </summary>
        public RSAEncryptor(string rsaKeyXml)
        {
            rsaKey = rsaKeyXml;
        }

        /// <summary>
        /// Loads the key pair from rsaKey; Sign and Verify call it lazily on first use and then
        /// share the instance.
        /// </summary>
        private void LoadRsaKey()
        {
            // Create a new instance of the RSACryptoServiceProvider class and automatically create a new key-pair
            rsa = new RSACryptoServiceProvider();

            // Load the default private key which associated with Apps recipe signing
            rsa.FromXmlString(rsaKey);
        }

        /// <summary>
        /// Tabs, CR and LF are removed but spaces are kept, so texts differing only in line breaks
        /// or tabs get the same signature.
        /// </summary>
        public string Sign(string jsonText)
        {
            // Load the key file
            if (rsa == null)
            {
                LoadRsaKey();
            }

            // Remove the white-space between the descriptive words and values
            jsonText = Regex.Replace(jsonText, @"\t|\n|\r", "");

            // Turn the string into byte array for RSA signing
            var encoder = new ASCIIEncoding();
            // ASCIIEncoding turns every non-ASCII character into '?', so texts differing only in
            // such characters sign identically.
            byte[] signData = encoder.GetBytes(jsonText);

            // Sign the string with the private key and turn the signed one into the string format to 
            // add to the signature.txt
            return Convert.ToBase64String(rsa.SignData(signData, SHA256.Create()));
        }

        /// <summary>
        /// Must normalize exactly as Sign does or matching content will not verify; a signature
        /// that is not valid Base64 throws FormatException instead of returning false.
        /// </summary>
        public bool Verify(string jsonText, string signature)
        {
            // Load the key file
            if (rsa == null)
            {
                LoadRsaKey();
            }

            // Remove the white-space between the descriptive words and values
            jsonText = Regex.Replace(jsonText, @"\t|\n|\r", "");

            // Turn the string into byte array for RSA signing
            var encoder = new ASCIIEncoding();
            byte[] verifyData = encoder.GetBytes(jsonText);

            // Turn the signed data into the byte array in order to verify the data with the public key
            byte[] signedData = Convert.FromBase64String(signature);

            // Verify the recipe.json by comparing its content with signature
            if (!rsa.VerifyData(verifyData, SHA256.Create(), signedData))
            {
                return false;
            }
            return true;
        }

    }
}

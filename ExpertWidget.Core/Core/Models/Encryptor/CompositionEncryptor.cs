/*
 * Signs and verifies text through an encryptor that is chosen on first use and then cached. On
 * ARM64 devices it uses a TPM-backed encryptor if one can be constructed. Otherwise, and on every
 * other device, it uses an RSA key container named by _keyContainerName. Verify accepts a
 * signature that the cached encryptor confirms. Failing that, it checks the signature against a
 * fixed RSA key; on a match, it re-signs the text with the cached encryptor and rewrites the
 * function list file. Exceptions raised while checking or rewriting are logged and make Verify
 * return false.
 */
using System;
using DalneLia.Security.Cryptography;
using NLogger = NLog;
using DalneLia.Win32;
using ExpertWidget.Kernel.Parameter;
using System.IO;

namespace ExpertWidget.Core.Models.Encryptor
{
    public class CompositionEncryptor : IEncryptor
    {
        private readonly NLogger.ILogger _logger = NLogger.LogManager.GetCurrentClassLogger();
        private readonly string _keyContainerName = "BRIVERIAExpertWidgetFunctionCommandListKey";
        /// <summary>
        /// Null until the first Sign or Verify call, then reused for the life of this instance;
        /// choosing it in Verify happens outside the try, so a construction failure there
        /// propagates.
        /// </summary>
        private IEncryptor _encryptor;

        public string Sign(string plainText)
        {
            if (_encryptor == null)
            {
                _encryptor = GetEncryptor();
            }

            _logger.Debug($"Try to sign text by {_encryptor.GetType()}");
            return _encryptor.Sign(plainText);
        }

        public bool Verify(string plainText, string cipherV1OrV2)
        {
            bool result = false;
            string cipherV2 = cipherV1OrV2;

            if (_encryptor == null)
            {
                _encryptor = GetEncryptor();
            }

            try
            {
                if (_encryptor.Verify(plainText, cipherV2))
                {
                    result = true;
                }
                else
                {
                    _logger.Debug("Start to upgrade to V2 signature");
                    // Reached only when the current encryptor rejects the signature. A signature
                    // accepted by this embedded key is treated as the older form and upgraded.
                    if (new RSAEncryptor("<RSAKeyValue><Modulus>0Ocf2ZcKSmECVLhRA9VOh987eVdrwswEPwcKk4vwVs62xv/9YE5SCBp9SJA+7UOk/GVveWWx1Xn9ucfiCYWbKhuiBtB2HQOCqQgYHvHY0H47NvOIiJeeE+/ry+usRGnskFDxf5zGRBM6t1cBe4KZ5QRwyFJ+/+E6uv5B30wtpKE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>").Verify(plainText, cipherV1OrV2))
                    {
                        _logger.Debug("Try to improve the security of config file.");
                        cipherV2 = _encryptor.Sign(plainText);
                        var contentV2 = plainText + cipherV2;
                        // Overwrites the function list file with the plain text immediately
                        // followed by the new signature. If this write throws, result stays false
                        // even though the old signature verified.
                        File.WriteAllText(PathParameter.PathFunctionList, contentV2);
                        _logger.Debug("Update config file done");
                        result = true;
                    }
                }
            }
            catch(Exception e)
            {
                _logger.Warn(e, "Cannot check or update config file correctly");
            }

            return result;
        }

        private IEncryptor GetEncryptor()
        {
            _logger.Debug("Check architecture of device.");

            IEncryptor encryptor;

            // Detect Tpm availability for arm64
            if (SystemHelper.IsArm64())
            {
                _logger.Debug("Check TPM availability for arm64 device.");
                try
                {
                    // Constructing the TPM encryptor is the availability probe: any exception here
                    // selects the key container instead.
                    encryptor = new TpmEncryptor();
                    _logger.Debug("The device has TPM");

                }
                catch (Exception e)
                {
                    _logger.Warn(e.ToString());
                    _logger.Debug("Construct key container for arm64 device.");
                    encryptor = new RSAKeyContainer(_keyContainerName);
                }
            }
            else
            {
                _logger.Debug("Construct key container for x64 device.");
                encryptor = new RSAKeyContainer(_keyContainerName);
            }

            _logger.Debug($"Got encryptor: {encryptor.GetType()}");
            return encryptor;
        }
    }
}

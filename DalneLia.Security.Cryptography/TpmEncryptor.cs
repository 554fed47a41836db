using System;
using System.Text;
using NLog;
using Tpm2Lib;

namespace DalneLia.Security.Cryptography
{
    public class TpmEncryptor : IEncryptor, IDisposable
    {
        
        /// <summary>
        /// The current class logger.
        /// </summary>
        private ILogger _logger = LogManager.GetCurrentClassLogger();

        private Tpm2 _tpm;

        /// <summary>
        /// Must match the value given in SensitiveCreate; Sign authorizes with it.
        /// </summary>
        private byte[] _keyAuth;

        private TpmHandle _keyHandle;
       
        private TpmPublic _keyPublic;
        
        /// <summary>
        /// Indicates whether this instance is disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new class instance.
        /// </summary>
        public TpmEncryptor()
        {
            // Failures are logged and thrown again, so a caller can fall back to another
            // encryptor.
            try
            {
                //open TPM
                var tpmDevice = new TbsDevice(true);
                tpmDevice.Connect();
                // Strict behavior makes TSS.Net reject responses and parameters that do not follow
                // the specification instead of tolerating them.
                _tpm = new Tpm2(tpmDevice, Behavior.Strict);

                // Empty authorization value for the owner hierarchy
                var ownerAuth = new AuthValue();

                // Define RSA signing key: 2048 bits, SHA256 signature scheme
                var templateRsa = new TpmPublic(
                    TpmAlgId.Sha1,
                    ObjectAttr.Sign | ObjectAttr.FixedTPM |
                    ObjectAttr.FixedParent | ObjectAttr.UserWithAuth | ObjectAttr.SensitiveDataOrigin,
                    null,
                    new RsaParms(
                        new SymDefObject(),
                        new SchemeRsassa(TpmAlgId.Sha256),
                        2048,
                        0),
                    new Tpm2bPublicKeyRsa()
                );

                // Authorization value for the primary key: random for each instance, and no larger
                // than the name algorithm's (SHA-1) digest
                _keyAuth = System.Security.Cryptography.RandomNumberGenerator.GetBytes(20);

                // Create RSA primary key in the owner hierarchy returning the public part of it, rsaPublic
                _keyHandle = _tpm[ownerAuth].CreatePrimary(
                    TpmRh.Owner,
                    new SensitiveCreate(_keyAuth, null),
                    templateRsa,
                    null,
                    new PcrSelection[] { },
                    out _keyPublic,
                    out _,
                    out _,
                    out _
                );


            }
            catch (Exception exception)
            {
                _logger.Error(exception, "TPM Initialization Error");
                throw;
            }
        }

        /// <summary>
        /// Destructs this object.
        /// </summary>
        ~TpmEncryptor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Sign the plain text.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <returns>Returns the cipher.</returns>
        public string Sign(string plainText)
        {
            //Calculate the hash with its correct size.
            var dataToHash = Encoding.Unicode.GetBytes(plainText);
            // The key's scheme is RSASSA with SHA-256, so the digest must be SHA-256; a different
            // hash would not match the scheme. Text is encoded as UTF-16, and Verify must use the
            // same encoding.
            var digest = TpmHash.FromData(TpmAlgId.Sha256, dataToHash);

            //Sign the hash.
            //scheme should be null since the key defines its own signing scheme
            return Convert.ToBase64String(
                (_tpm[_keyAuth].Sign(_keyHandle, digest, null, TpmHashCheck.Null()) as
                    SignatureRsassa).sig);
        }

        /// <summary>
        /// Verifies the plain text.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="cipher">The cipher.</param>
        /// <returns>Returns true if plain text is verified correctly by the cipher.</returns>
        public bool Verify(string plainText, string cipher)
        {
            var signedData = Encoding.Unicode.GetBytes(plainText);
            // Throws FormatException when the cipher is not valid Base64.
            var signedHash = Convert.FromBase64String(cipher);

            //Verify the signature over the hash.
            var signature = new SignatureRsassa(TpmAlgId.Sha256, signedHash);
            // Hashing and checking run in software against the public part, so verification needs
            // no TPM call.
            return _keyPublic.VerifySignatureOverData(signedData, signature);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup already ran, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless.
            if (_disposed)
            {
                return;
            }

            // Only an explicit Dispose flushes the key; the finalizer path skips TPM calls because
            // _tpm may already be finalized.
            if (disposing && _tpm != null)
            {
                if (_keyHandle != null)
                {
                    // The primary key lives in TPM memory until flushed; it must be flushed before
                    // the connection is disposed, since the flush needs the open connection.
                    _tpm.FlushContext(_keyHandle);
                }
                _tpm.Dispose();
            }


            _disposed = true;
        }
    }
}

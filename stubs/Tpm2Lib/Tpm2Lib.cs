// Stand-in for TSS.Net's Tpm2Lib and the TPM it drives: only the members TpmEncryptor calls. It
// signs in software; as on a TPM, CreatePrimary with the same hierarchy and template gives the same
// key on every run, because the key is kept on disk under the user's local application data.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Tpm2Lib
{
    /// <summary>
    /// CreatePrimary, Sign and VerifySignatureOverData do the work here, with the auth indexer
    /// setting what Sign checks. The key file is named by a SHA-256 of the hierarchy, the template
    /// fields and the sensitive data, so userAuth, authPolicy and the symmetric definition never
    /// change which key is loaded.
    /// </summary>
    public enum TpmAlgId : ushort
    {
        Sha1 = 0x0004,
        Sha256 = 0x000B,
        Null = 0x0010,
    }

    [Flags]
    public enum ObjectAttr : uint
    {
        FixedTPM = 0x2,
        FixedParent = 0x10,
        SensitiveDataOrigin = 0x20,
        UserWithAuth = 0x40,
        Sign = 0x40000,
    }

    public enum Behavior
    {
        Default = 0,
        Strict = 1,
    }

    public enum TpmRh : uint
    {
        Owner = 0x40000001,
    }

    public class TpmException : Exception
    {
        public TpmException(string message) : base(message) { }
    }

    /// <summary>The TPM's access broker. Here there is nothing to connect to.</summary>
    public class TbsDevice : IDisposable
    {
        public TbsDevice(bool hasRM = true) { }

        /// <summary>
        /// Does nothing here, unlike TSS.Net, which opens a connection to the TPM Base Services.
        /// </summary>
        public void Connect() { }

        public void Dispose() { }
    }

    public class AuthValue
    {
        internal byte[] Value { get; } = Array.Empty<byte>();
    }

    public class TpmHandle
    {
        internal RSA Key { get; set; }
        internal byte[] Auth { get; set; }
    }

    public class SymDefObject { }

    public interface ISigSchemeUnion { }

    public class SchemeRsassa : ISigSchemeUnion
    {
        public SchemeRsassa(TpmAlgId hashAlg)
        {
            hash = hashAlg;
        }

        public TpmAlgId hash;
    }

    public class RsaParms
    {
        public RsaParms(SymDefObject symmetric, ISigSchemeUnion scheme, ushort keyBits, uint exponent)
        {
            this.scheme = scheme;
            this.keyBits = keyBits;
            this.exponent = exponent;
        }

        public ISigSchemeUnion scheme;
        public ushort keyBits;
        public uint exponent;
    }

    public class Tpm2bPublicKeyRsa
    {
        public Tpm2bPublicKeyRsa() { }

        public Tpm2bPublicKeyRsa(byte[] buffer)
        {
            this.buffer = buffer;
        }

        public byte[] buffer = Array.Empty<byte>();
    }

    public class SensitiveCreate
    {
        public SensitiveCreate(byte[] userAuth, byte[] data)
        {
            this.userAuth = userAuth ?? Array.Empty<byte>();
            this.data = data ?? Array.Empty<byte>();
        }

        public byte[] userAuth;
        public byte[] data;
    }

    public class PcrSelection { }

    public class CreationData { }

    public class TkCreation { }

    public class TkHashcheck { }

    public static class TpmHashCheck
    {
        public static TkHashcheck Null() => new TkHashcheck();
    }

    public interface ISignatureUnion { }

    public class SignatureRsa : ISignatureUnion
    {
        public SignatureRsa(TpmAlgId hashAlg, byte[] sig)
        {
            hash = hashAlg;
            this.sig = sig;
        }

        public TpmAlgId hash;
        public byte[] sig;
    }

    public class SignatureRsassa : SignatureRsa
    {
        public SignatureRsassa(TpmAlgId hashAlg, byte[] sig) : base(hashAlg, sig) { }
    }

    public class TpmHash
    {
        private TpmHash(byte[] digest)
        {
            Digest = digest;
        }

        public byte[] Digest { get; }

        public static TpmHash FromData(TpmAlgId hashAlg, byte[] data) => new TpmHash(Hash(hashAlg, data));

        public static implicit operator byte[](TpmHash hash) => hash.Digest;

        internal static byte[] Hash(TpmAlgId hashAlg, byte[] data)
        {
            switch (hashAlg)
            {
                case TpmAlgId.Sha1: return SHA1.HashData(data);
                case TpmAlgId.Sha256: return SHA256.HashData(data);
                default: throw new TpmException($"Unsupported hash {hashAlg}");
            }
        }

        internal static HashAlgorithmName Name(TpmAlgId hashAlg) => hashAlg == TpmAlgId.Sha1 ? HashAlgorithmName.SHA1 : HashAlgorithmName.SHA256;
    }

    public class TpmPublic
    {
        public TpmPublic(TpmAlgId nameAlg, ObjectAttr objectAttributes, byte[] authPolicy, RsaParms parameters, Tpm2bPublicKeyRsa unique)
        {
            this.nameAlg = nameAlg;
            this.objectAttributes = objectAttributes;
            this.parameters = parameters;
            this.unique = unique;
        }

        public TpmAlgId nameAlg;
        public ObjectAttr objectAttributes;
        public RsaParms parameters;
        public Tpm2bPublicKeyRsa unique;

        /// <summary>Hashes <paramref name="data"/> with the signature's hash and checks the
        /// RSASSA (PKCS#1) signature against this public key.</summary>
        public bool VerifySignatureOverData(byte[] data, ISignatureUnion signature)
        {
            var rsaSignature = (SignatureRsa)signature;
            using var rsa = RSA.Create();
            rsa.ImportParameters(new RSAParameters
            {
                Modulus = unique.buffer,
                // The stand-in's keys all have the default exponent, 65537.
                Exponent = new byte[] { 1, 0, 1 },
            });
            return rsa.VerifyHash(TpmHash.Hash(rsaSignature.hash, data), rsaSignature.sig, TpmHash.Name(rsaSignature.hash), RSASignaturePadding.Pkcs1);
        }
    }

    public class Tpm2 : IDisposable
    {
        private byte[] _nextAuth = Array.Empty<byte>();

        /// <summary>
        /// Device and behavior are ignored; no command reaches a TPM.
        /// </summary>
        public Tpm2(TbsDevice device, Behavior behavior = Behavior.Default) { }

        /// <summary>Sets the authorization value for the next command.</summary>
        public Tpm2 this[AuthValue auth] => this[auth?.Value];

        public Tpm2 this[byte[] authValue]
        {
            get
            {
                _nextAuth = authValue ?? Array.Empty<byte>();
                return this;
            }
        }

        /// <summary>
        /// The same hierarchy, template and sensitive data give the same key, as the hierarchy's
        /// seed does on a TPM: the key is derived once, then kept on disk.
        /// </summary>
        public TpmHandle CreatePrimary(TpmRh primaryHandle, SensitiveCreate inSensitive, TpmPublic inPublic, byte[] outsideInfo,
                                       PcrSelection[] creationPCR, out TpmPublic outPublic, out CreationData creationData,
                                       out byte[] creationHash, out TkCreation creationTicket)
        {
            var scheme = inPublic.parameters.scheme as SchemeRsassa;
            var templateId = $"{primaryHandle}|{inPublic.nameAlg}|{inPublic.objectAttributes}|{inPublic.parameters.keyBits}|" +
                             $"{inPublic.parameters.exponent}|{scheme?.hash}|{Convert.ToBase64String(inSensitive.data)}";
            var name = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(templateId)));
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Tpm2LibStandIn");
            var keyPath = Path.Combine(folder, name + ".xml");

            var rsa = RSA.Create(inPublic.parameters.keyBits);
            if (File.Exists(keyPath))
            {
                rsa.FromXmlString(File.ReadAllText(keyPath));
            }
            else
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(keyPath, rsa.ToXmlString(true));
            }

            outPublic = new TpmPublic(inPublic.nameAlg, inPublic.objectAttributes, null, inPublic.parameters,
                                      new Tpm2bPublicKeyRsa(rsa.ExportParameters(false).Modulus));
            // Creation data, hash and ticket come back empty, and outsideInfo and creationPCR are
            // ignored, where a TPM fills these in.
            creationData = new CreationData();
            creationHash = Array.Empty<byte>();
            creationTicket = new TkCreation();
            return new TpmHandle { Key = rsa, Auth = inSensitive.userAuth };
        }

        /// <summary>Signs <paramref name="digest"/> with the key's RSASSA scheme; the
        /// authorization set before the call must be the key's.</summary>
        public ISignatureUnion Sign(TpmHandle keyHandle, byte[] digest, ISigSchemeUnion inScheme, TkHashcheck validation)
        {
            // Only Sign clears the authorization, so one set before CreatePrimary still applies
            // here, whereas TSS.Net uses it for the next command alone.
            var auth = _nextAuth;
            _nextAuth = Array.Empty<byte>();
            if (keyHandle?.Key == null)
            {
                throw new TpmException("TPM_RC_HANDLE");
            }
            if (!CryptographicOperations.FixedTimeEquals(auth, keyHandle.Auth))
            {
                throw new TpmException("TPM_RC_AUTH_FAIL");
            }

            // The hash follows the digest length, with 20 bytes giving SHA-1 and any other length
            // SHA-256, while inScheme and validation are ignored.
            var hashAlg = digest.Length == 20 ? TpmAlgId.Sha1 : TpmAlgId.Sha256;
            return new SignatureRsassa(hashAlg, keyHandle.Key.SignHash(digest, TpmHash.Name(hashAlg), RSASignaturePadding.Pkcs1));
        }

        public void FlushContext(TpmHandle handle)
        {
            handle.Key?.Dispose();
            handle.Key = null;
        }

        public void Dispose() { }
    }
}

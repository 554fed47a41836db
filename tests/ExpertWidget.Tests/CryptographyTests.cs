/*
 * Exercises three signers from DalneLia.Security.Cryptography: one backed by the TPM, one keyed by
 * a named RSA key container, and one built from an RSA key in XML form. Each test signs a fixed
 * JSON text and checks that the signature verifies against that text. It also checks that a
 * one-character change is refused. Each test then shows that a later instance can verify a
 * signature made earlier, which is what lets a file signed in one run be checked in the next.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using DalneLia.Security.Cryptography;
using Xunit;

namespace ExpertWidget.Tests
{
    public class CryptographyTests
    {
        private const string Text = "{\"functionkey_list\":[]}";

        [Fact]
        public void TpmEncryptor_SignsAndVerifies_RefusesAChangedText_AndANewInstanceVerifiesAnEarlierSignature()
        {
            string signature;
            // The first instance is disposed before the second is created, so the final check
            // shows a signature still verifies after the signing object is gone.
            using (var first = new TpmEncryptor())
            {
                signature = first.Sign(Text);
                Assert.True(first.Verify(Text, signature));
                Assert.False(first.Verify(Text + " ", signature));
            }

            using var second = new TpmEncryptor();
            Assert.True(second.Verify(Text, signature));
        }

        [Fact]
        public void RSAKeyContainer_SignsAndVerifies_RefusesAChangedText_AndANewInstanceVerifiesAnEarlierSignature()
        {
            var name = "container-" + Guid.NewGuid().ToString("N");
            var signature = new RSAKeyContainer(name).Sign(Text);

            var again = new RSAKeyContainer(name);
            Assert.True(again.Verify(Text, signature));
            Assert.False(again.Verify(Text + " ", signature));
            // A container with a different name holds a different key, so it must refuse the
            // signature.
            Assert.False(new RSAKeyContainer(name + "-other").Verify(Text, signature));
        }

        [Fact]
        public void RSAEncryptor_VerifiesTheKeyPairsSignature_AndRefusesAChangedTextOrAnotherKey()
        {
            using var own = RSA.Create(1024);
            using var other = RSA.Create(1024);
            // Signed as the older version signed its files: tabs and line breaks dropped, ASCII.
            var signedByOwn = Convert.ToBase64String(own.SignData(Encoding.ASCII.GetBytes(Regex.Replace(Text, @"\t|\n|\r", "")), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            var signedByOther = Convert.ToBase64String(other.SignData(Encoding.ASCII.GetBytes(Text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            var verifier = new RSAEncryptor(own.ToXmlString(false));

            // A trailing CR/LF is accepted because the verifier drops tabs and line breaks before
            // hashing, the same way signedByOwn was built.
            Assert.True(verifier.Verify(Text + "\r\n", signedByOwn));
            Assert.False(verifier.Verify(Text + "x", signedByOwn));
            Assert.False(verifier.Verify(Text, signedByOther));

            // ToXmlString(true) includes the private key, so this instance can sign, and the
            // public-only verifier checks its output.
            var signer = new RSAEncryptor(own.ToXmlString(true));
            Assert.True(verifier.Verify(Text, signer.Sign(Text)));
        }
    }
}

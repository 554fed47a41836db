namespace DalneLia.Security.Cryptography
{
    /// <summary>
    /// Signs a text and checks a text against a signature (Base64).
    /// </summary>
    public interface IEncryptor
    {
        string Sign(string plainText);
        bool Verify(string plainText, string cipher);
    }
}

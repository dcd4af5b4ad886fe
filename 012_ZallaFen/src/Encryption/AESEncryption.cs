namespace ZallaFen.Encryption
{
    /// <summary>
    /// Decryption of texts that the code hides from its readers (GoogleMaps' API key). By the
    /// project's rules no working decoder is written: DecryptText decrypts nothing and answers "",
    /// so a key has to be given by the caller's own setting.
    /// </summary>
    public static class AESEncryption
    {
        public static string DecryptText(string cipherText, string passPhrase)
        {
            return "";
        }
    }
}

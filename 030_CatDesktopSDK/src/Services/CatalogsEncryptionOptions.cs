namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// AES key and IV of the catalog CData, both in Base64.
    /// </summary>
    public class CatalogsEncryptionOptions
    {
        public string Key { get; }
        public string IV { get; }

        public CatalogsEncryptionOptions(string key, string iv)
        {
            Key = key;
            IV = iv;
        }
    }
}

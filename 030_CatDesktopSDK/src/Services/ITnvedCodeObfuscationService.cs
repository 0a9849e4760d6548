namespace Cat.Desktop.SDK.Services
{
    public interface ITnvedCodeObfuscationService
    {
        string Obfuscate(string code);
        string Deobfuscate(string code);
    }
}

// Stand-in for the sign-in password cipher: its key is not in the tree, so the text passes unchanged.
namespace torveNex.ConfigManager.Security
{
    public static class DEncrypt
    {
        public static string Encrypt(string text) => text;
    }
}

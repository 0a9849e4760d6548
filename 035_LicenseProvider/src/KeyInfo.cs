/*
 * Holds one license key number, which Provider copies into a string list.
 */
namespace LicenseProvider
{
    public class KeyInfo
    {
        private string num;
        public string KeyNum
        {
            get { return num; }
            set { num = value; }
        }
    }
}

// Stand-in for the licence helper library: the request hash is the MD5 of the text, in hex.
using System.Security.Cryptography;
using System.Text;

namespace K3Cloud.ServiceApp
{
    public static class LicenseHelper
    {
        public static string GetNormalLicense(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}

// Stand-in for the encryption helper library. EEncrypt encrypts with AES (a fresh IV per call,
// the key derived from the machine and user names) and returns base64, so a serial is never
// stored plain. Licence content never arrives here, so KDESDecrypt is not supported.
using System;
using System.Security.Cryptography;
using System.Text;

namespace K3Cloud.Common.Encrypts
{
    public static class Encrypt
    {
        public static string EEncrypt(string text)
        {
            byte[] salt = Encoding.UTF8.GetBytes("K3CloudFACheck.sn");
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Environment.MachineName + "\\" + Environment.UserName, salt, 1000))
            using (Aes aes = Aes.Create())
            {
                aes.Key = derive.GetBytes(32);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] output = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, output, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, output, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(output);
                }
            }
        }

        public static string KDESDecrypt(string text, string key)
        {
            throw new NotSupportedException("Licence content can't be read by this stand-in.");
        }
    }
}

using System.Security.Cryptography;
using System.Text;

namespace BrataRen.Framework.Services.UserService
{
    public static class MD5Tool
    {
        /// <summary>
        /// The lower-case hex MD5 hash of the UTF-8 text.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(input)))
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}

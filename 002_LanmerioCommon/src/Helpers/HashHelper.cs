using System.Security.Cryptography;
using System.Text;

namespace Lanmerio.Common.Helpers
{
    public static class HashHelper
    {
        /// <summary>
        /// The MD5 of the UTF-8 text as lower-case hex.
        /// </summary>
        public static string GetMD5(string text)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
            var builder = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}

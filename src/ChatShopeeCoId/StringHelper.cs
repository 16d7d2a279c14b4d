/*
 * Both methods hash the UTF-8 bytes of a string with SHA-256 and return text. QuickHash gives
 * uppercase hex from Convert.ToHexString, while ComputeSha256Hash formats each byte with a format
 * string that Module1.SERT builds.
 */
using System.Security.Cryptography;
using System.Text;
using System;

namespace ChatShopeeCoId
{
    public static class StringHelper
    {
        public static string QuickHash(string input)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public static string ComputeSha256Hash(string rawData)
        {
            // Create a SHA256   
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                // A SHA-256 digest is 32 bytes, so this runs 32 times.
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString(Module1.SERT("馾駴", 1441896902)));
                }
                return builder.ToString();
            }
        }
    }
}

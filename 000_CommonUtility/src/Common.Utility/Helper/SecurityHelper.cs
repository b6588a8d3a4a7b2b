/*
 * Hashes the string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common.Utility.Helper
{
    public static class SecurityHelper
    {
        /// <summary>
        /// MD5加密（32位小写）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string HashMD5(string value)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(value));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}

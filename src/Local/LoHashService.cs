/*
 * Wraps one MD5 instance, built once in the static constructor and reused by every call; both
 * overloads return a 16-byte digest.
 */
using System.Security.Cryptography;

namespace Local
{
	public static class LoHashService
	{
        private static MD5 s_md5;
        
        static LoHashService()
        {
            s_md5 = MD5.Create();
        }
        
        public static byte[] ComputeHash(byte[] buffer)
        {
            return s_md5.ComputeHash(buffer);
        }
        
        public static byte[] ComputeHash(byte[] buffer, int offset, int count)
        {
            return s_md5.ComputeHash(buffer, offset, count);
        }
	}
}

/*
 * Mix XORs one array into another in place, and Stringify renders bytes as lowercase two-digit
 * hex.
 */
using System.Text;

namespace Local
{
    public static class LoBufferHelper
    {
        public static void Mix(byte[] toMixIn, byte[] mixInPlace)
        {
            for (int i = 0; i < toMixIn.Length; i++)
            {
                // Indices wrap, so a 20-byte source XORs its bytes 16–19 onto target bytes 0–3 a
                // second time.
                mixInPlace[i % mixInPlace.Length] ^= toMixIn[i];
            }
        }
        
        public static string Stringify(byte[] buffer)
        {
            StringBuilder builder = new StringBuilder();
			
			for (int i = 0; i < buffer.Length; i++)
			{
				builder.Append(buffer[i].ToString("x2"));
			}
            
            return builder.ToString();
        }
    }
}

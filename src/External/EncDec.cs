using System.IO;
using System.Security.Cryptography;

namespace External
{
	// procedural helper class for easy encryption and decryption
	public static class EncDec 
	{
		/// <param name="clearData">clear data to encrypt</param>
		/// <param name="key">key</param>
		/// <param name="iv">initialize vector</param>
		/// <returns>Cipher data</returns>
		public static byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv) 
		{
			// memory stream
			MemoryStream memoryStream = new MemoryStream();

			// Rijndael is AES
			var rijndael = Rijndael.Create();
			// Key and IV lengths must suit AES; the setters reject other lengths.
			rijndael.Key = key;
			rijndael.IV = iv;

			// create crypto stream
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
			{
				// write encrypted data to memory stream
				cryptoStream.Write(clearData, 0, clearData.Length);
				// Closing flushes the final padded block into the memory stream; without it the
				// output lacks its last block.
				cryptoStream.Close();
			}

			// getCipher data (just get memory steam array)
			return memoryStream.ToArray();
		}

		/// <param name="cipherData">Cipher data to decrypt</param>
		/// <param name="key">key</param>
		/// <param name="iv">initialize vector</param>
		/// <returns>Clear data</returns>
		public static byte[] Decrypt(byte[] cipherData, int offset, int count, byte[] key, byte[] iv)
		{
			// memory stream
			MemoryStream memoryStream = new MemoryStream();

			// Rijndael is AES
			var rijndael = Rijndael.Create();
			// Key and IV must be the same pair used to encrypt, or the padding check fails on the
			// final block.
			rijndael.Key = key;
			rijndael.IV = iv;

			// create crypto stream
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write))
			{
				// write decrypted data to memory stream
				cryptoStream.Write(cipherData, offset, count);
				// Closing runs the final block and strips padding, so the result can be shorter
				// than count.
				cryptoStream.Close();
			}

			// getClear data (just get memory steam array)
			return memoryStream.ToArray();
		}
	}
}

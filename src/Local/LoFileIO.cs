/*
 * Reads and writes whole files, optionally in a protected format tied to the device account.
 * Initialise XORs AccountInformation.UniqueID into the given key and keeps it, so it must run
 * before any secure call. A secure file is a 16-byte IV followed by the encrypted block of a
 * 16-byte payload hash and the payload. Both the hash and the IV are MD5 values from LoHashService
 * mixed with UniqueID. ReadFile rebuilds both values and returns null on any mismatch or error,
 * while WriteFile lets errors propagate.
 */
using System;
using System.IO;

using Sce.PlayStation.Core.Services;

namespace Local
{
	public static class LoFileIO
	{
        static byte[] m_key;
        
        public static void Initialise(byte[] key)
        {
            // The caller's key array itself is changed in place and then stored, not a copy.
            LoBufferHelper.Mix(AccountInformation.UniqueID, key);
            
            m_key = key;
        }
        
        public static byte[] ReadFile(string filename, bool secure)
        {
            try
            {
                if (File.Exists(filename))
                {
                    byte[] buffer;
                    
                    using (FileStream reader = File.OpenRead(filename))
                    {
                        buffer = new byte[reader.Length];
                        reader.Read(buffer, 0, buffer.Length);
                    }
                    
                    if (secure)
                    {
                        byte[] expectedIV = new byte[16];
                        Buffer.BlockCopy(buffer, 0, expectedIV, 0, 16);
                        
                        // Decrypts everything after the IV; a file under 16 bytes throws in
                        // BlockCopy above and ends as null through the catch.
                        byte[] test = External.EncDec.Decrypt(buffer, 16, buffer.Length - 16, m_key, expectedIV);
                        
                        byte[] testIV = new byte[16];
                        // testIV takes the first 16 decrypted bytes, which WriteFile filled with
                        // the mixed payload hash.
                        Buffer.BlockCopy(test, 0, testIV, 0, 16);

                        byte[] testHash = LoHashService.ComputeHash(test, 16, test.Length - 16);
                        LoBufferHelper.Mix(AccountInformation.UniqueID, testHash);

                        byte[] test2IV = LoHashService.ComputeHash(test, 0, test.Length);
                        LoBufferHelper.Mix(AccountInformation.UniqueID, test2IV);

                        buffer = new byte[test.Length - 16];
                        Buffer.BlockCopy(test, 16, buffer, 0, buffer.Length);
                        
                        int failures = 0;
                        
                        // OR-ing the XOR differences checks all 16 bytes of both pairs before
                        // deciding; any single differing byte makes failures nonzero.
                        for (int i = 0; i < 16; i++)
                        {
                            failures |= testIV[i] ^ testHash[i];
                            failures |= expectedIV[i] ^ test2IV[i];
                        }
                        
                        if (failures != 0)
                        {
                            return null;
                        }
                    }
                    
                    return buffer;
                }
            }
            catch (Exception)
            {
            }
            
            return null;
        }
        
        public static void WriteFile(string filename, byte[] buffer, bool secure)
        {
            try
            {
                if (secure)
                {
                    byte[] preCombined;
                    
                    using (MemoryStream preStream = new MemoryStream())
                    {
                        byte[] hash = LoHashService.ComputeHash(buffer);
                        // The hash is MD5 of the plain payload, so it is 16 bytes, the length that
                        // ReadFile skips.
                        LoBufferHelper.Mix(AccountInformation.UniqueID, hash);

                        preStream.Write(hash, 0, hash.Length);
                        preStream.Write(buffer, 0, buffer.Length);
                        
                        preCombined = preStream.ToArray();
                    }
                    
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        // The IV is derived from the hash plus the payload, so equal content under
                        // the same UniqueID always gets the same IV.
                        byte[] iv = LoHashService.ComputeHash(preCombined);
                        LoBufferHelper.Mix(AccountInformation.UniqueID, iv);

                        byte[] encCombined = External.EncDec.Encrypt(preCombined, m_key, iv);
                        preCombined = null;
                        
                        outputStream.Write(iv, 0, iv.Length);
                        outputStream.Write(encCombined, 0, encCombined.Length);
                        
                        buffer = outputStream.ToArray();
                    }
                }
                
                using (FileStream writer = File.Create(filename))
                {
                    writer.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception)
            {
                // A failed write is passed on, so the caller never takes it for a save.
                throw;
            }
        }
	}
}

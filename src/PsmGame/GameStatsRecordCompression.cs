using System.IO;

namespace PsmGame
{
	/// <summary>
	/// Packs one game result plus session totals into a 16-byte record with a checksum, and reads
	/// it back.
	/// </summary>
	internal static class GameStatsRecordCompression
	{
	    private static readonly int c_compressionVersion = 8;

	    /// <summary>
	    /// Compressed layout:
	    /// 
	    /// All values are little-endian.
	    ///
	    /// offset	bytes	type	name				notes
	    ///
	    /// +0 	1		byte	checksum					Byte sum of bytes +1 to the end.
	    /// +1 	1		byte	record version				Constant 'c_compressionVersion'.
	    /// 
	    /// +2 	8		uint64			
	    ///           0					uint2			stageID				(StageID enum)
	    ///           3					uint3			modifierBits
	    ///           7					uint7			completion			(Percentage of board filled in)
	    ///          14					uint17			points
	    ///          31					uint7			moves				(Moves used for solving)
	    ///          38					uint1			helpItem			(1 indicates any help item used)
	    ///          39					uint24          unixTimestamp		(Unix Timestamp with the lowest byte dropped)
	    ///          63					uint1			sessionExtensionBit	(Set when the session id does not fit in 13 bits)
	    /// 
	    /// +10 	4		uint32			
	    ///           0					uint13			sessionID
	    ///          13					uint8			playsUsed			(Games played, capped at 255)
	    ///          21					uint5			systemLanguage		(Identifies the language as determined by the operating system)
	    ///          26					uint3			chosenLanguage		(Identifies the language selected in the options menu)
	    ///          30					uint2			unitPackID			(Identifies the unit pack in use)
	    /// 
	    /// +14 	2		uint16			
	    ///           0					uint7			functionsUsed		(Undos, dynamite and lights used)
	    ///           7					uint1(bit)		functionsUsedFlag	(Indicates that 'functionsUsed' was above 127)
	    ///           8					uint7			duration			(Average seconds per game played)
	    ///          15					uint1(bit)		durationFlag		(Indicates that 'duration' was above 127)
	    ///          
	    /// +16
	    ///                end compressed structure
	    /// </summary>
	    public static byte[] Compress(SessionStats sessionStats, GameStatsRecord record, int systemLanguageID, int chosenLanguageID, int unitID)
        {
            byte[] buffer;

            using (MemoryStream mem = new MemoryStream())
            {
                // Write data little endian.
                BinaryWriter writer = new BinaryWriter(mem);
                writer.Write((byte)0); // checksum - filled in later.
                writer.Write((byte)c_compressionVersion);

                // FIRST 8 bytes

                ulong v8a = 0;

                // Keeps 24 bits at a 256-second resolution. For example, 0x5F3A1234 is stored as
                // 0x5F3A12.
                uint uStamp = record.TimeStamp >> 8; // Loose the smallest byte - we don't need to be that accurate
                // IDs above 8191 keep only their low 13 bits. This bit marks that they were cut.
                uint overExtended = record.SessionID > 8191 ? 1U : 0U;

                v8a |= (ulong)((uint)record.StageID & ((1 << 2) - 1));			   //  bit 0 + 2 bits	StageID		3 values (0,1,2) using 2 bits
                // Starts at bit 3, so bit 2 is always zero.
                v8a |= (ulong)((uint)record.ModifierBits & ((1 << 3) - 1)) << 3;	//  bit 3 + 3 bits    ModifierBits	0 to 7 using 3 bits

                v8a |= (ulong)((uint)record.Coverage & ((1 << 7) - 1)) << 7;	    //  bit 7 + 7 bits	Coverage	0 to 100 using 7 bits

                v8a |= (ulong)((uint)record.Points & ((1 << 17) - 1)) << 14;	    //  bit 14 + 17 bits 	Points		0 to 99999 using 17 bits

                v8a |= (ulong)((uint)record.Moves & ((1 << 7) - 1)) << 31;		//  bit 31 + 7 bits	Moves	using 7 bits

                v8a |= (ulong)((uint)record.HelpItemUsed & ((1 << 1) - 1)) << 38;	//  bit 38 + 1 bit	Help Item	Boolean

                v8a |= ((ulong)uStamp & ((1 << 24) - 1)) << 39;                  //  bit 39 + 24 bits	Time Stamp   (unix timestamp without its lowest byte)
                v8a |= ((ulong)overExtended & ((1 << 1) - 1)) << 63;             //  bit 63				set when the session id needs more than 13 bits

                writer.Write(v8a);  // +2

                // SECOND 4 bytes

                uint V4b = 0;

                // The play count fits 8 bits, so 256 or more is stored as 255.
                uint cap = sessionStats.GamesPlayed >= 256 ? 255 : sessionStats.GamesPlayed;

                V4b |= (record.SessionID & ((1 << 13) - 1));			        //  bit 0 + 13 bits    Session ID
                V4b |= (cap & ((1 << 8) - 1)) << 13;				            //  bit 13 + 8 bits     Plays Used

                V4b |= ((uint)systemLanguageID & ((1 << 5) - 1)) << 21;	        //  bit 21 + 5 bits		System Language
                V4b |= ((uint)chosenLanguageID & ((1 << 3) - 1)) << 26;	        //  bit 26 + 3 bits		Chosen Language
                V4b |= ((uint)unitID & ((1 << 2) - 1)) << 30;			        //  bit 30 + 2 bits		Unit Pack ID

                writer.Write(V4b);  // +10

                // Third 2 bytes

                ushort V2b = 0;

                uint functionsUsed = sessionStats.UndosUsed + sessionStats.DynamiteUsed + sessionStats.LightsUsed;
                // Average seconds per game, or 0 when no games were played. For example, 600 s
                // over 4 games gives 150.
                uint duration = sessionStats.GamesPlayed != 0 ? sessionStats.TotalSeconds / sessionStats.GamesPlayed : 0;

                // A value above 127 sets its flag and keeps only the low 7 bits. For example, 150
                // is stored as 22 with the flag set.
                uint functionsFlag = functionsUsed > ((1 << 7) - 1) ? 1U : 0U;	//  bit 0 + 7 bits		Functions Used
                uint durationFlag = duration > ((1 << 7) - 1) ? 1U : 0U;		//  bit 8 + 7 bits		Duration

                V2b |= (ushort)(functionsUsed & ((1 << 7) - 1));					    // 7
                V2b |= (ushort)((functionsFlag & ((1 << 1) - 1)) << 7);					// 8

                V2b |= (ushort)((duration & ((1 << 7) - 1)) << 8);						// 15
                V2b |= (ushort)((durationFlag & ((1 << 1) - 1)) << 15);					// 16

                writer.Write(V2b);  // +14

                writer.Flush();

                // Always 16 bytes: 2 header bytes plus 8, 4 and 2.
                buffer = new byte[mem.Position];
                mem.Position = 0;
                mem.Read(buffer, 0, buffer.Length);
            }

            // Add the checksum
            byte sum = 0;
            // The byte sum wraps modulo 256. Byte 0 is left out because it holds the sum itself.
            for (int i = 1; i < buffer.Length; ++i)
            {
                sum += buffer[i];
            }
            buffer[0] = sum;

            return buffer;
        }

	    public static GameStatsRecord Decompress(byte[] buffer)
	    {
	        // An empty buffer or a checksum mismatch returns null.
	        if (buffer.Length == 0)
	        {
                return null;
            }

            // Verify the checksum
            byte sum = 0;
            for (int i = 1; i < buffer.Length; ++i)
            {
                sum += buffer[i];
            }

            if (buffer[0] != sum)
            {
                return null;
            }

            GameStatsRecord record = new GameStatsRecord();

            using (MemoryStream mem = new MemoryStream(buffer))
            {
                // Read data.
                BinaryReader reader = new BinaryReader(mem);
                reader.ReadByte();
                int version = reader.ReadByte();

                // Versions 5 to 8 share the 8-byte block. Any other version that passes the
                // checksum comes back with default fields.
                if (version == 5 || version == 6 || version == 7 || version == 8)
                {
                    // +2
                    ulong v8a = reader.ReadUInt64();

                    // Each field is masked and then clamped to its range. For example, a 7-bit
                    // moves value of 120 reads as 99.
                    record.StageID = (StageID)System.Math.Max(0UL, System.Math.Min(2UL, (v8a & ((1UL << 2) - 1))));

                    record.ModifierBits = (int)System.Math.Max(0UL, System.Math.Min(7UL, (v8a >> 3) & ((1UL << 3) - 1)));

                    record.Coverage = (int)System.Math.Max(0UL, System.Math.Min(100, (v8a >> 7) & ((1UL << 7) - 1)));

                    record.Points = (int)System.Math.Max(0UL, System.Math.Min(99999, (v8a >> 14) & ((1UL << 17) - 1)));

                    record.Moves = (int)System.Math.Max(0UL, System.Math.Min(99U, (v8a >> 31) & ((1UL << 7) - 1)));

                    record.HelpItemUsed = (byte)System.Math.Max(0UL, System.Math.Min(1UL, (v8a >> 38) & ((1UL << 1) - 1)));

                    uint uStamp = (uint)((v8a >> 39) & ((1U << 24) - 1));
                    // The dropped low byte comes back as zero, so times are accurate to 256
                    // seconds.
                    record.TimeStamp = uStamp << 8;
                }

                if (version == 6)
                {
                    // +10
                    ushort v4a = reader.ReadUInt16();

                    // Version 6 stored a 12-bit session ID in 2 bytes.
                    record.SessionID = (uint)System.Math.Max(0UL, System.Math.Min((1U << 12) - 1U, v4a & ((1U << 12) - 1)));
                }
                else if (version == 7 || version == 8)
                {
                    // +10
                    uint v4b = reader.ReadUInt32();
                    // From these 4 bytes, only the 13-bit session ID is read back. The extension
                    // bit and the remaining fields are not restored.
                    record.SessionID = System.Math.Max(0U, System.Math.Min((2 * 4096) - 1U, v4b & ((1U << 13) - 1)));
                }
            }

            return record;
	    }
	}
}

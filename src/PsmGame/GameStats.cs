/*
 * Records the outcome of each finished game and serialises those records in a versioned binary
 * format. AddGame builds a record and adds the game's help-item use and playing time to the
 * session totals. Write emits the record count, the current version and then every record in the
 * current layout. ReadRecords parses records stored in any older layout by letting the newest
 * record class hand the older versions to shared DummyInstance parsers and copy their fields
 * across. Stage modifiers are held as a bit mask, which the histogram matches exactly and
 * MakeModifierString turns into display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace PsmGame
{
    internal static class GameStatsConstants
    {
        /// <summary>
        /// The flags are distinct powers of two so they can be OR-ed into one mask; NORMAL is set
        /// in every mask MakeModifierMask builds.
        /// </summary>
        public static readonly int STAGE_MODIFIER_NORMAL = 1;
        public static readonly int STAGE_MODIFIER_DARK = 2;
        public static readonly int STAGE_MODIFIER_ROCKS = 4;

        /// <summary>
        /// Darkness plus rocks gives 1 | 2 | 4 = 7; with neither set the mask is just 1, never 0.
        /// </summary>
        public static int MakeModifierMask(StageSettings stageSettings)
        {
            int maskBits = STAGE_MODIFIER_NORMAL;

            if (stageSettings.EnableDarkness)
            {
                maskBits |= STAGE_MODIFIER_DARK;
            }

            if (stageSettings.EnableRocks)
            {
                maskBits |= STAGE_MODIFIER_ROCKS;
            }

            return maskBits;
        }

        /// <summary>
        /// Only the DARK and ROCKS bits add text, so a NORMAL-only mask gives an empty string, and
        /// both bits give the lights-out text, a comma and space, then the cave-in text.
        /// </summary>
        public static String MakeModifierString(int modifierBits)
        {
            String modifierString = String.Empty;

            if ((modifierBits & GameStatsConstants.STAGE_MODIFIER_DARK) != 0)
            {
                modifierString += Locale.Strings.ModifierLightsOut;
            }

            if ((modifierBits & GameStatsConstants.STAGE_MODIFIER_ROCKS) != 0)
            {
                // A separator is added only when lights-out text came first, so a rocks-only mask
                // has no leading comma.
                if (modifierString != String.Empty)
                {
                    modifierString += String.Format("{0} ", Locale.Strings.Comma);
                }

                modifierString += Locale.Strings.ModifierCaveIn;
            }

            return modifierString;
        }
    }

    internal class GameStatsRecordV1 : GameSerialisableInterface
    {
        public StageID StageID;
        public Int32 Coverage = 0;

        public virtual Int32 Version { get { return 1; } }
        /// <summary>
        /// Eight bytes: the stage id and coverage as two Int32 values, matching Write.
        /// </summary>
        public virtual Int32 SizeInBytes { get { return sizeof( Int32 ) + sizeof( Int32 ); } }

        public virtual void Write( BinaryWriter writer )
        {
            writer.Write( ( Int32 )StageID );
            writer.Write( Coverage );
        }

        public virtual void Read( BinaryReader reader, Int32 version )
        {
            StageID = ( StageID )reader.ReadInt32();
            Coverage = reader.ReadInt32();
        }
    }

    internal class GameStatsRecordV2 : GameStatsRecordV1
    {
        /// <summary>
        /// A shared instance that V3 parses older data into before copying its fields, so its
        /// fields keep whatever the last read left in them.
        /// </summary>
        public static readonly GameStatsRecordV2 DummyInstance = new GameStatsRecordV2();
        public Int32 Dark = 0;
        public Int32 Rocks = 0;

        public override Int32 Version { get { return 2; } }
        public override Int32 SizeInBytes { get { return base.SizeInBytes + 2 * sizeof( Int32 ); } }

        public override void Write( BinaryWriter writer )
        {
            base.Write( writer );
            writer.Write( Dark );
            writer.Write( Rocks );
        }

        public override void Read( BinaryReader reader, Int32 version )
        {
            base.Read( reader, version );
            // Version 1 data stops after coverage, so the two extra Int32 values are read only
            // from version 2 onward.
            if ( version >= Version )
            {
                Dark = reader.ReadInt32();
                Rocks = reader.ReadInt32();
            }
        }
    }

    /// <summary>
    /// This class does not derive from V2, so it copies only stage and coverage from the V2 parser
    /// and discards Dark and Rocks.
    /// </summary>
    internal class GameStatsRecordV3 : GameSerialisableInterface
    {
        public static readonly GameStatsRecordV3 DummyInstance = new GameStatsRecordV3();
        public StageID StageID;
        public Int32 Coverage = 0;

        public Int32 ModifierBits;

        public virtual Int32 Version { get { return 3; } }
        public virtual Int32 SizeInBytes { get { return 3 * sizeof( Int32 ); } }

        public virtual void Write( BinaryWriter writer )
        {
            writer.Write( ( Int32 )StageID );
            writer.Write( Coverage );
            writer.Write( ModifierBits );
        }

        public virtual void Read( BinaryReader reader, Int32 version )
        {
            if ( version < DummyInstance.Version )
            {
                GameStatsRecordV2.DummyInstance.Read( reader, version );
                StageID = GameStatsRecordV2.DummyInstance.StageID;
                Coverage = GameStatsRecordV2.DummyInstance.Coverage;
                // Older data has no modifier mask, so it is treated as the plain stage and matches
                // a histogram asked for mask 1.
                ModifierBits = GameStatsConstants.STAGE_MODIFIER_NORMAL;
            }
            else
            {
                StageID = ( StageID )reader.ReadInt32();
                Coverage = reader.ReadInt32();
                ModifierBits = reader.ReadInt32();
            }
        }
    }

    internal class GameStatsRecordV4 : GameStatsRecordV3
    {
        public static new readonly GameStatsRecordV4 DummyInstance = new GameStatsRecordV4();
        public Byte HelpItemUsed = 0;
        public UInt32 TimeStamp = 0;

        public override Int32 Version { get { return 4; } }
        /// <summary>
        /// V3's 12 bytes plus one byte and one UInt32 give 17, built from the V3 instance because
        /// base.SizeInBytes would call back into this override.
        /// </summary>
        public override Int32 SizeInBytes { get { return GameStatsRecordV3.DummyInstance.SizeInBytes + sizeof( Byte ) + sizeof( UInt32 ); } }

        public override void Write( BinaryWriter writer )
        {
            base.Write( writer );
            writer.Write( HelpItemUsed );
            writer.Write( TimeStamp );
        }

        public override void Read( BinaryReader reader, Int32 version )
        {
            base.Read( reader, version );
            // The help flag and time stamp are read only from version 4 data; for older data both
            // fields keep their current values.
            if ( version >= DummyInstance.Version )
            {
                HelpItemUsed = reader.ReadByte();
                TimeStamp = reader.ReadUInt32();
            }
        }
    }

    internal class GameStatsRecordV5 : GameStatsRecordV4
    {
        public new static readonly GameStatsRecordV5 DummyInstance = new GameStatsRecordV5();
        public Int32 Points = 0;
        public Int32 Moves = 0;

        public override Int32 Version { get { return 5; } }
        /// <summary>
        /// 17 + 4 + 2 = 23 bytes, because Moves is stored as a UInt16.
        /// </summary>
        public override Int32 SizeInBytes { get { return GameStatsRecordV4.DummyInstance.SizeInBytes + sizeof( Int32 ) + sizeof( UInt16 ); } }

        public override void Write( BinaryWriter writer )
        {
            base.Write( writer );
            writer.Write( Points );
            // Moves is cast to UInt16 on write and widened back on read, so only values from 0 to
            // 65535 round-trip.
            writer.Write( ( UInt16 )Moves );
        }

        public override void Read( BinaryReader reader, Int32 version )
        {
            base.Read( reader, version );
            if ( version >= DummyInstance.Version )
            {
                Points = reader.ReadInt32();
                Moves = reader.ReadUInt16();
            }
        }
    }

    /// <summary>
    /// A compact layout that stores the same fields as V5 plus a session id, in a different order
    /// and with narrower types.
    /// </summary>
    internal class GameStatsRecordV6 : GameSerialisableInterface
    {
        public static readonly GameStatsRecordV6 DummyInstance = new GameStatsRecordV6();
        public StageID StageID;
        public Int32 ModifierBits;
        public Int32 Coverage = 0;
        public Int32 Points = 0;
        public Int32 Moves = 0;

        public Byte HelpItemUsed = 0;
        public UInt32 TimeStamp = 0;
        public UInt32 SessionID = 0;

        public virtual Int32 Version { get { return 6; } }
        /// <summary>
        /// 1+1+1+2+1+1+4+4 = 15 bytes, matching the field order in Write.
        /// </summary>
        public virtual Int32 SizeInBytes { get { return sizeof( Byte ) + sizeof( Byte ) + sizeof( Byte ) + sizeof( UInt16 ) + sizeof( Byte ) + sizeof( Byte ) + sizeof( UInt32 ) + sizeof( UInt32 ); } }

        public virtual void Write( BinaryWriter writer )
        {
            // Stage id, modifier bits, coverage, moves and the help flag must fit in 0–255, and
            // points in 0–65535, for the value read back to equal the one written.
            writer.Write( ( Byte )StageID );
            writer.Write( ( Byte )ModifierBits );
            writer.Write( ( Byte )Coverage );
            writer.Write( ( UInt16 )Points );
            writer.Write( ( Byte )Moves );
            writer.Write( HelpItemUsed );
            writer.Write( TimeStamp );
            writer.Write( SessionID );
        }

        public virtual void Read( BinaryReader reader, Int32 version )
        {
            // Data before version 6 uses the wide layout, so it is parsed by the V5 chain and then
            // copied into these fields.
            if ( version < DummyInstance.Version )
            {
                GameStatsRecordV5.DummyInstance.Read( reader, version );
                StageID = GameStatsRecordV5.DummyInstance.StageID;
                ModifierBits = GameStatsRecordV5.DummyInstance.ModifierBits;
                Coverage = GameStatsRecordV5.DummyInstance.Coverage;
                Points = GameStatsRecordV5.DummyInstance.Points;
                Moves = GameStatsRecordV5.DummyInstance.Moves;
                HelpItemUsed = GameStatsRecordV5.DummyInstance.HelpItemUsed;
                TimeStamp = GameStatsRecordV5.DummyInstance.TimeStamp;

                // Older layouts carry no session id; ReadRecords then raises the next session id
                // to at least 1.
                SessionID = 0;
            }
            else
            {
                StageID = ( StageID )reader.ReadByte();
                ModifierBits = reader.ReadByte();
                Coverage = reader.ReadByte();
                Points = reader.ReadUInt16();
                Moves = reader.ReadByte();
                HelpItemUsed = reader.ReadByte();
                TimeStamp = reader.ReadUInt32();
                SessionID = reader.ReadUInt32();
            }
        }
    }

    internal class GameStatsRecordV7 : GameStatsRecordV6
    {
        /// <summary>
        /// The version check inherited from V6 compares against V6's DummyInstance, so data tagged
        /// 6 or 7 is read in the compact byte layout.
        /// </summary>
        public new static readonly GameStatsRecordV7 DummyInstance = new GameStatsRecordV7();

        public override Int32 Version { get { return 7; } }
    }

    /// <summary>
    /// The record type the rest of the program uses; Write tags its output with this class's
    /// version, 7.
    /// </summary>
    internal class GameStatsRecord : GameStatsRecordV7
    {
    }

    /// <summary>
    /// Counts, for one stage and one exact modifier mask, how many records fall into each of ten
    /// coverage buckets.
    /// </summary>
    internal class GameStatsCoverageHistogram
    {
        private Int32[] m_values;

        public Int32[] Values { get { return m_values; } }

        public GameStatsCoverageHistogram( IEnumerable<GameStatsRecord> records, StageID stageID, Int32 modifierMask )
        {
            m_values = new Int32[10];

            foreach ( GameStatsRecord record in records )
            {
                // The XOR is zero only when both masks are identical, so records with extra or
                // missing modifier bits are not counted.
                if ( record.StageID == stageID &&
                     ( ( record.ModifierBits ^ modifierMask ) == 0 ) )
                {
                    m_values[ CoverageToBucket( record.Coverage ) ] += 1;
                }
            }
        }

        public static Int32 CoverageToBucket( Int32 percentCoverage )
        {
            // Bucket k holds coverage above 10k up to 10(k+1): 10 gives 19/10-1 = 0, 11 gives 1
            // and 100 gives 9; 0 gives -1, and the clamp moves it into bucket 0.
            Int32 coverageBucket = ( percentCoverage + 9 ) / 10 - 1;
            coverageBucket = Math.Max( 0, Math.Min( 9, coverageBucket ) );
            return coverageBucket;
        }
    }

    /// <summary>
    /// Totals of this session's games, as GameStatsRecordCompression.Compress reads them.
    /// </summary>
    internal class SessionStats
    {
        public UInt32 GamesPlayed { get; set; }
        public UInt32 UndosUsed { get; set; }
        public UInt32 DynamiteUsed { get; set; }
        public UInt32 LightsUsed { get; set; }
        public UInt32 TotalSeconds { get; set; }
    }

    /// <summary>
    /// The records of past games, oldest first, and the totals of this session. This session's
    /// records carry SessionID, one past the highest session id read back from the profile.
    /// </summary>
    internal class GameStats
    {
        /// <summary>
        /// New games are appended, so the list runs oldest to newest; Trim depends on this order to
        /// find the newest records.
        /// </summary>
        private List<GameStatsRecord> m_records = new List<GameStatsRecord>();

        public GameStats()
        {
            // Starts at 1 and is raised past every session id read in, so new records never reuse
            // a stored id.
            SessionID = 1;
            SessionStats = new SessionStats();
        }

        public IEnumerable<GameStatsRecord> Records { get { return m_records; } }

        public UInt32 SessionID { get; private set; }

        public SessionStats SessionStats { get; private set; }

        /// <summary>
        /// A record's time stamp is in Unix seconds.
        /// </summary>
        public static DateTime MakeDateTime( UInt32 timeStamp )
        {
            return DateTimeOffset.FromUnixTimeSeconds( timeStamp ).LocalDateTime;
        }

        public void AddGame( StageID stageID, int modifierMask, int points, int coverage, int moves, uint undosUsed, uint dynamiteUsed, uint lightsUsed, uint seconds )
        {
            GameStatsRecord record = new GameStatsRecord();
            record.StageID = stageID;
            record.ModifierBits = modifierMask;
            record.Points = points;
            record.Coverage = coverage;
            record.Moves = moves;
            // Stores 1 if any undo, dynamite or light was used in the game, otherwise 0.
            record.HelpItemUsed = ( Byte )( ( undosUsed + dynamiteUsed + lightsUsed ) != 0 ? 1 : 0 );
            // UTC Unix seconds, which MakeDateTime converts back to local time.
            record.TimeStamp = ( UInt32 )DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            record.SessionID = SessionID;
            m_records.Add( record );

            SessionStats.GamesPlayed += 1;
            SessionStats.UndosUsed += undosUsed;
            SessionStats.DynamiteUsed += dynamiteUsed;
            SessionStats.LightsUsed += lightsUsed;
            SessionStats.TotalSeconds += seconds;

            // Trimming happens only once the count reaches the trigger, not on every add.
            if ( m_records.Count >= Globals.TriggerTrimRecords )
            {
                Trim();
            }
        }

        /// <summary>
        /// For each stage and modifier combination, keeps the best Globals.RecordsToKeep by
        /// coverage, by points and by moves, and the newest Globals.RecordsToKeep; the rest go.
        /// </summary>
        private void Trim()
        {
            // The record class overrides neither Equals nor GetHashCode, so the set compares by
            // reference; a record that ranks in several lists is kept once.
            HashSet<GameStatsRecord> kept = new HashSet<GameStatsRecord>();

            // The anonymous-type key compares StageID and ModifierBits by value, so each
            // combination forms one group.
            foreach ( var group in m_records.GroupBy( record => new { record.StageID, record.ModifierBits } ) )
            {
                kept.UnionWith( group.OrderByDescending( record => record.Coverage ).Take( Globals.RecordsToKeep ) );
                kept.UnionWith( group.OrderByDescending( record => record.Points ).Take( Globals.RecordsToKeep ) );
                kept.UnionWith( group.OrderByDescending( record => record.Moves ).Take( Globals.RecordsToKeep ) );
                // Groups preserve list order, so reversing puts the newest first; a group keeps at
                // most four times RecordsToKeep records, fewer where the lists overlap.
                kept.UnionWith( group.Reverse().Take( Globals.RecordsToKeep ) );
            }

            // RemoveAll keeps the survivors in their original order, so the list stays oldest
            // first.
            m_records.RemoveAll( record => !kept.Contains( record ) );
        }

        /// <summary>
        /// The profile's stats block: the record count and version, then the records.
        /// </summary>
        public void Write( BinaryWriter writer )
        {
            writer.Write( m_records.Count );
            // The version comes from a fresh record, so it always names the layout that
            // record.Write produces.
            writer.Write( new GameStatsRecord().Version );

            foreach ( GameStatsRecord record in m_records )
            {
                record.Write( writer );
            }
        }

        /// <summary>
        /// Reads count records stored in the given version and adds them after those already held.
        /// </summary>
        public void ReadRecords( BinaryReader reader, Int32 version, int count )
        {
            for ( int i = 0; i < count; ++i )
            {
                GameStatsRecord record = new GameStatsRecord();
                record.Read( reader, version );
                m_records.Add( record );
                // A stored id of 4 makes the next session id at least 5.
                SessionID = Math.Max( SessionID, record.SessionID + 1 );
            }
        }
    }
}

/*
 * Unit-tests GameStats and GameStatsRecord without running the game. It covers what AddGame stores
 * and how it adds to the session totals, trimming once the record count reaches
 * Globals.TriggerTrimRecords, writing a stats block and reading it back, reading older record
 * versions into the current record, and the compressed record form. Records reach ReadRecords
 * through in-memory BinaryReader streams. ReadRecords takes the version and count as separate
 * arguments, so the tests either pass them directly or read them from the front of what Write
 * produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace PsmGame.Tests
{
    public class StatsTests
    {
        /// <summary>
        /// A new record's Version is used as the current format version when feeding ReadRecords.
        /// </summary>
        private static int CurrentVersion => new GameStatsRecord().Version;

        /// <summary>
        /// Unix seconds in UTC, the same scale as the TimeStamp values that InRange compares
        /// against.
        /// </summary>
        private static uint Now() => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Whole records compare as one string. Note that coverage comes before points here, which
        /// is the reverse of AddGame's argument order.
        /// </summary>
        private static string Fields(GameStatsRecord r) =>
            $"{r.StageID} {r.ModifierBits} {r.Coverage} {r.Points} {r.Moves} {r.HelpItemUsed} {r.TimeStamp} {r.SessionID}";

        /// <summary>
        /// HelpItemUsed and TimeStamp are fixed values. Only the stage, modifiers, the three stats
        /// and the session vary.
        /// </summary>
        private static GameStatsRecord Record(StageID stage, int modifiers, int coverage, int points, int moves, uint sessionID) =>
            new GameStatsRecord
            {
                StageID = stage, ModifierBits = modifiers, Coverage = coverage, Points = points,
                Moves = moves, HelpItemUsed = 1, TimeStamp = 1700000000, SessionID = sessionID,
            };

        /// <summary>Current-version records as the profile holds them, for ReadRecords.</summary>
        private static BinaryReader Stored(params GameStatsRecord[] records)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            foreach (GameStatsRecord record in records)
            {
                record.Write(writer);
            }
            stream.Position = 0;
            return new BinaryReader(stream);
        }

        [Fact]
        public void AddGameRecordsTheGameAndAddsToTheSessionTotals()
        {
            var stats = new GameStats();
            uint before = Now();
            // After the stage and modifiers, AddGame takes points, coverage, moves, undos,
            // dynamite, lights and seconds, as the first record shows: coverage 87, points 12345.
            stats.AddGame(StageID.Medium, 3, 12345, 87, 42, 0, 0, 0, 100);
            stats.AddGame(StageID.Large, 7, 500, 10, 3, 2, 0, 0, 20);
            stats.AddGame(StageID.Small, 5, 600, 20, 4, 0, 3, 0, 30);
            stats.AddGame(StageID.Small, 1, 700, 30, 5, 0, 0, 1, 40);
            uint after = Now();

            List<GameStatsRecord> records = stats.Records.ToList();
            GameStatsRecord first = records[0];
            Assert.Equal($"Medium 3 87 12345 42 0 {first.TimeStamp} {stats.SessionID}", Fields(first));
            // HelpItemUsed becomes 1 when any of undos, dynamite or lights is nonzero. The first
            // game used none, and each of the others used one kind.
            Assert.Equal(new byte[] { 0, 1, 1, 1 }, records.Select(r => r.HelpItemUsed));
            Assert.All(records, r => Assert.Equal(stats.SessionID, r.SessionID));
            Assert.All(records, r => Assert.InRange(r.TimeStamp, before, after));
            Assert.InRange((GameStats.MakeDateTime(first.TimeStamp) - DateTime.Now).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(5));

            SessionStats session = stats.SessionStats;
            // Totals over the four games: undos 2, dynamite 3, lights 1, seconds 100 + 20 + 30 +
            // 40 = 190.
            Assert.Equal(new uint[] { 4, 2, 3, 1, 190 },
                new[] { session.GamesPlayed, session.UndosUsed, session.DynamiteUsed, session.LightsUsed, session.TotalSeconds });
        }

        [Fact]
        public void TrimKeepsEachGroupsBestAndNewestRecordsAndDropsOrdinaryOldOnes()
        {
            var stats = new GameStats();
            stats.AddGame(StageID.Small, 1, 1, 100, 1, 0, 0, 0, 1);     // best coverage
            stats.AddGame(StageID.Small, 1, 99999, 1, 1, 0, 0, 0, 1);   // best points
            stats.AddGame(StageID.Small, 1, 1, 1, 200, 0, 0, 0, 1);     // best moves
            stats.AddGame(StageID.Small, 1, 10, 10, 2, 0, 0, 0, 1);     // ordinary and old
            stats.AddGame(StageID.Large, 7, 1, 1, 1, 0, 0, 0, 1);       // poor, but alone in its group
            // The loop starts at 5 because five records already exist. It stops one short of the
            // trigger.
            for (int i = 5; i < Globals.TriggerTrimRecords - 1; i++)
            {
                stats.AddGame(StageID.Small, 1, 100, 50, 10, 0, 0, 0, 1);
            }
            Assert.Equal(Globals.TriggerTrimRecords - 1, stats.Records.Count());

            // This add brings the count to TriggerTrimRecords, and the trim runs.
            stats.AddGame(StageID.Small, 1, 100, 50, 10, 0, 0, 0, 1);

            List<GameStatsRecord> records = stats.Records.ToList();
            // The test only bounds the kept count. It does not fix it exactly.
            Assert.InRange(records.Count, 4, 4 * Globals.RecordsToKeep);
            Assert.Contains(records, r => r.Coverage == 100);
            Assert.Contains(records, r => r.Points == 99999);
            Assert.Contains(records, r => r.Moves == 200);
            Assert.Contains(records, r => r.StageID == StageID.Large);
            // The ordinary old record (points 10) is dropped, while the identical filler records
            // may survive as the newest.
            Assert.DoesNotContain(records, r => r.Points == 10);
        }

        [Fact]
        public void StatsBlockReadsBackTheSameRecordsAndStartsTheNextSession()
        {
            var stats = new GameStats();
            stats.AddGame(StageID.Large, 7, 45678, 99, 140, 0, 1, 0, 60);
            // The two stored records, with sessions 9 and 4, join the one record AddGame made.
            stats.ReadRecords(Stored(Record(StageID.Medium, 3, 50, 2000, 20, 9), Record(StageID.Small, 1, 70, 3000, 30, 4)), CurrentVersion, 2);

            var stream = new MemoryStream();
            stats.Write(new BinaryWriter(stream));
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            // Write puts the count and then the version ahead of the records, and they are read
            // back in that order to call ReadRecords.
            int count = reader.ReadInt32();
            int version = reader.ReadInt32();
            var readBack = new GameStats();
            readBack.ReadRecords(reader, version, count);

            // Reading back consumes every byte that Write produced.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(stats.Records.Select(Fields), readBack.Records.Select(Fields));
            // The session is 10, one past 9, the highest session among the stored records, not one
            // past the last record read (4).
            Assert.Equal(10u, readBack.SessionID);
        }

        [Fact]
        public void OlderRecordVersionsReadIntoTheCurrentRecord()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            new GameStatsRecordV5
            {
                StageID = StageID.Large, ModifierBits = 5, Coverage = 77, HelpItemUsed = 1,
                TimeStamp = 1600000000, Points = 23456, Moves = 61,
            }.Write(writer);
            new GameStatsRecordV2 { StageID = StageID.Medium, Coverage = 40, Dark = 1, Rocks = 1 }.Write(writer);
            new GameStatsRecordV1 { StageID = StageID.Small, Coverage = 12 }.Write(writer);
            new GameStatsRecordV1 { StageID = StageID.Large, Coverage = 34 }.Write(writer);
            stream.Position = 0;
            var reader = new BinaryReader(stream);

            var fromV5 = new GameStatsRecord();
            // Read takes the version the bytes were written in. V5 has every field except
            // SessionID, which reads back as 0.
            fromV5.Read(reader, 5);
            Assert.Equal("Large 5 77 23456 61 1 1600000000 0", Fields(fromV5));

            var fromV2 = new GameStatsRecord();
            fromV2.Read(reader, 2);
            // V2 has Dark and Rocks but no ModifierBits. The 1 expected here comes from the
            // conversion, while V5's 5 is copied unchanged.
            Assert.Equal((StageID.Medium, 1, 40, 0u), (fromV2.StageID, fromV2.ModifierBits, fromV2.Coverage, fromV2.SessionID));

            var stats = new GameStats();
            // Both V1 records are read with version 1 and come back with ModifierBits 1 and
            // SessionID 0.
            stats.ReadRecords(reader, 1, 2);
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(new[] { (StageID.Small, 1, 12, 0u), (StageID.Large, 1, 34, 0u) },
                stats.Records.Select(r => (r.StageID, r.ModifierBits, r.Coverage, r.SessionID)));
        }

        [Fact]
        public void CompressedRecordDecompressesAndRejectsAnyChangedByte()
        {
            var stats = new GameStats();
            // A stored session of 4000 makes the current session 4001, and the record AddGame
            // makes carries that session.
            stats.ReadRecords(Stored(Record(StageID.Small, 1, 10, 10, 1, 4000)), CurrentVersion, 1);
            stats.AddGame(StageID.Large, 6, 98765, 93, 99, 0, 0, 1, 300);
            GameStatsRecord record = stats.Records.Last();

            byte[] buffer = GameStatsRecordCompression.Compress(stats.SessionStats, record, 17, 5, 2);
            Assert.Equal(16, buffer.Length);

            GameStatsRecord back = GameStatsRecordCompression.Decompress(buffer);
            // The timestamp returns with its low 8 bits cleared, so it keeps only a 256-second
            // step. Every other field round-trips exactly.
            Assert.Equal($"Large 6 93 98765 99 1 {record.TimeStamp & ~0xFFu} 4001", Fields(back));

            // Flipping bit 4 in any single one of the 16 bytes must make Decompress return null,
            // so the check covers every byte.
            for (int i = 0; i < buffer.Length; i++)
            {
                byte[] changed = (byte[])buffer.Clone();
                changed[i] ^= 0x10;
                Assert.Null(GameStatsRecordCompression.Decompress(changed));
            }
        }
    }
}

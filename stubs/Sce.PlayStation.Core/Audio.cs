// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Audio): WAV sounds that play silently for their length.
using System;
using System.Buffers.Binary;
using System.Diagnostics;

namespace Sce.PlayStation.Core.Audio
{
    public enum SoundStatus
    {
        Stopped,
        Playing
    }

    /// <summary>
    /// A sound from a WAV file's bytes (RIFF/WAVE); its length comes from the header.
    /// </summary>
    public class Sound : IDisposable
    {
        public Sound(byte[] fileImage)
        {
            if (fileImage == null)
            {
                throw new ArgumentNullException(nameof(fileImage));
            }

            Length = ReadWavLength(fileImage);
        }

        internal TimeSpan Length { get; }

        public SoundPlayer CreatePlayer()
        {
            return new SoundPlayer(this);
        }

        public void Dispose()
        {
        }

        private static TimeSpan ReadWavLength(byte[] data)
        {
            if (data.Length < 12 || !HasTag(data, 0, "RIFF") || !HasTag(data, 8, "WAVE"))
            {
                throw new ArgumentException("Sound: the data is not a WAV (RIFF/WAVE) file", nameof(data));
            }

            uint byteRate = 0;
            long dataBytes = -1;
            int offset = 12;
            while (offset + 8 <= data.Length)
            {
                uint size = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(offset + 4, 4));
                int body = offset + 8;
                if (HasTag(data, offset, "fmt ") && size >= 16 && body + 16 <= data.Length)
                {
                    // Format (2), channels (2), sample rate (4), then the bytes per second.
                    byteRate = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(body + 8, 4));
                }
                else if (HasTag(data, offset, "data"))
                {
                    dataBytes = Math.Min(size, data.Length - body);
                }

                // Chunks are padded to an even size.
                offset = (int)Math.Min(int.MaxValue, body + (long)size + (size & 1));
            }

            if (byteRate == 0 || dataBytes < 0)
            {
                throw new ArgumentException("Sound: the WAV file has no valid fmt or data chunk", nameof(data));
            }

            return TimeSpan.FromSeconds((double)dataBytes / byteRate);
        }

        private static bool HasTag(byte[] data, int offset, string tag)
        {
            for (int i = 0; i < 4; i++)
            {
                if (data[offset + i] != (byte)tag[i])
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Plays nothing aloud: Status is Playing from Play until the sound's length has passed or Stop.
    /// </summary>
    public class SoundPlayer : IDisposable
    {
        private readonly TimeSpan m_length;
        private readonly Stopwatch m_playing = new Stopwatch();

        internal SoundPlayer(Sound sound)
        {
            m_length = sound.Length;
            Volume = 1.0f;
        }

        /// <summary>
        /// Only stored here: nothing is heard, so the value changes nothing, whereas in the
        /// PlayStation Mobile SDK it sets the player's playback volume.
        /// </summary>
        public float Volume { get; set; }

        public SoundStatus Status
        {
            get
            {
                return m_playing.IsRunning && m_playing.Elapsed < m_length ? SoundStatus.Playing : SoundStatus.Stopped;
            }
        }

        public void Play()
        {
            m_playing.Restart();
        }

        public void Stop()
        {
            m_playing.Reset();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

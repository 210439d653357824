using System;
using System.IO;
using System.Linq;

namespace PsmGame
{
    /// <summary>
    /// The settings stored in memory.
    /// Saved through GameSaveData and loaded
    /// by the loading screen.
    /// </summary>
    class GameSettings
    {
        /// <summary>
        /// Defaults used when no saved block is read; the system language can then override English
        /// below.
        /// </summary>
        public GameSettings()
        {
            m_soundVolume = 1.0f;
            m_language = LanguageID.English;
            m_allowedToPostScores = true;
            // Set through the auto-property, so it never marks the settings dirty.
            AskToPostScores = true;
            m_stageID = StageID.Small;
            m_enableDarkness = false;
            m_enableRocks = false;

            // first time, take language of the system
            if (Local.LoLanguage.LanguageID == Local.LoLanguageID.Japanese)
            {
                Language = PsmGame.LanguageID.Japansese;
            }
            else if (Local.LoLanguage.LanguageID == Local.LoLanguageID.French)
            {
                Language = PsmGame.LanguageID.French;
            }
            else if (Local.LoLanguage.LanguageID == Local.LoLanguageID.German)
            {
                Language = PsmGame.LanguageID.German;
            }
            else if (Local.LoLanguage.LanguageID == Local.LoLanguageID.Dutch)
            {
                Language = PsmGame.LanguageID.Dutch;
            }
            else if (Local.LoLanguage.LanguageID == Local.LoLanguageID.Portuguese)
            {
                // Plain Portuguese has no separate game language and falls back to the Brazilian
                // variant.
                Language = PsmGame.LanguageID.PortugueseBrazil;
            }
            else if (Local.LoLanguage.LanguageID == Local.LoLanguageID.Portuguese_Brazil)
            {
                Language = PsmGame.LanguageID.PortugueseBrazil;
            }

        }

        /// <summary>
        /// True after any property change that altered a value; cleared only by Read or Write.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return m_dirty;
            }
        }

        /// <summary>
        /// Get/set the sound volume
        /// </summary>
        public float SoundVolume
        {
            get
            {
                return m_soundVolume;
            }

            set
            {
                // Assigning the same value leaves the dirty flag untouched, so callers can assign
                // freely without forcing a save.
                if (m_soundVolume != value)
                {
                    m_soundVolume = value;
                    m_dirty = true;
                }
            }
        }


        /// <summary>
        /// Get/set the language ID
        /// </summary>
        public LanguageID Language
        {
            get
            {
                return m_language;
            }

            set
            {
                if (m_language != value)
                {
                    m_language = value;
                    m_dirty = true;
                }
            }
        }

        /// <summary>
        /// Get/set an option whether scores should be posted to ranking server.
        /// </summary>
        public bool AllowedToPostScores
        {
            get
            {
                return m_allowedToPostScores;
            }

            set
            {
                if (m_allowedToPostScores != value)
                {
                    m_allowedToPostScores = value;
                    m_dirty = true;
                }
            }
        }

        /// <summary>
        /// True, if first-start dialog should be shown, that asks user if to post scores or not.
        /// </summary>
        public bool AskToPostScores {get; set;}


        /// <summary>
        /// the type of levels
        /// default is small levels
        /// </summary>
        public StageID StageID
        {
            get
            {
                return m_stageID;
            }

            set
            {
                if (m_stageID != value)
                {
                    m_stageID = value;
                    m_dirty = true;
                }
            }
        }

        /// <summary>
        /// enable rocks for levels
        /// </summary>
        public bool EnableRocks
        {
            get
            {
                return m_enableRocks;
            }

            set
            {
                if (m_enableRocks != value)
                {
                    m_enableRocks = value;
                    m_dirty = true;
                }
            }
        }

        /// <summary>
        /// Enable darkness for level
        /// </summary>
        public bool EnableDarkness
        {
            get
            {
                return m_enableDarkness;
            }

            set
            {
                if (m_enableDarkness != value)
                {
                    m_enableDarkness = value;
                    m_dirty = true;
                }
            }
        }




        /// <summary>
        /// Writes the structure into the given stream and resets the dirty flag.
        /// This method is backwards compatible, so saving is always done in the
        /// latest version.
        /// Call Stream.Flush() to perform final write operation to storage.
        /// </summary>
        /// <param name="stream">data output stream</param>
        public void Write(Stream stream)
        {
            BinaryWriter binaryWriter = new BinaryWriter(stream);

            // Readers must handle every version ever written; bump this and add a matching branch
            // in Read whenever the layout changes.
            int VERSION = 4;
            // Payload size after the size and version fields: 4 bytes of float volume plus six
            // single bytes, giving 10.
            int dataSize = 4 + 1 + 1 + 1 + 1 + 1 + 1;
            // The size comes first so a reader that does not know the version can skip the
            // payload.
            binaryWriter.Write(dataSize);
            binaryWriter.Write(VERSION);
            binaryWriter.Write(SoundVolume);
            // Language is stored as one byte, so LanguageID values must stay below 256.
            binaryWriter.Write((byte)Language);
            binaryWriter.Write((byte)((AllowedToPostScores) ? 1 : 0));
            binaryWriter.Write((byte)StageID);
            binaryWriter.Write((byte)((EnableDarkness) ? 1 : 0));
            binaryWriter.Write((byte)((EnableRocks) ? 1 : 0));
            // Keeps the payload byte count matching dataSize; Read consumes it in versions 3 and
            // 4.
            binaryWriter.Write((byte)0); // padding

            // Flushes only the writer's buffer; the caller still flushes the stream to storage.
            binaryWriter.Flush();
            m_dirty = false;
        }


        /// <summary>
        /// Reads the structure from the given stream and resets the dirty flag.
        /// This method is backwards compatible for data versions prior to
        /// version 4.
        /// </summary>
        /// <param name="stream">data input stream</param>
        public void Read(Stream stream)
        {
            // Every branch must consume exactly its version's payload, or the blocks that follow
            // in the stream are misread.
            BinaryReader binaryReader = new BinaryReader(stream);

            Int32 dataSize = binaryReader.ReadInt32();
            Int32 dataVersion = binaryReader.ReadInt32();

            // Stage bytes are taken modulo this count, so a stored 4 becomes StageID 1 instead of
            // an undefined enum value.
            int NUMBER_OF_STAGES = 3;

            // Version 1 stored language as a 4-byte int and had no stage, rock or darkness fields;
            // those keep their constructor defaults.
            if (dataVersion == 1)
            {
                SoundVolume = binaryReader.ReadSingle();
                Language = Locale.ConvertToLanguageID(binaryReader.ReadInt32());
            }
            else if (dataVersion == 2)
            {
                SoundVolume = binaryReader.ReadSingle();
                Language = Locale.ConvertToLanguageID(binaryReader.ReadByte());
                StageID = (StageID) (binaryReader.ReadByte() % NUMBER_OF_STAGES);
                EnableDarkness = (binaryReader.ReadByte() == 1);
                EnableRocks = (binaryReader.ReadByte() == 1);
            }
            else if (dataVersion == 3)
            {
                SoundVolume = binaryReader.ReadSingle();
                Language = Locale.ConvertToLanguageID(binaryReader.ReadByte());
                StageID = (StageID) (binaryReader.ReadByte() % NUMBER_OF_STAGES);
                EnableDarkness = (binaryReader.ReadByte() == 1);
                EnableRocks = (binaryReader.ReadByte() == 1);
                binaryReader.ReadByte(); // padding
            }
            else if (dataVersion == 4)
            {
                SoundVolume = binaryReader.ReadSingle();
                Language = Locale.ConvertToLanguageID(binaryReader.ReadByte());
                AllowedToPostScores = (binaryReader.ReadByte() == 1);
                StageID = (StageID) (binaryReader.ReadByte() % NUMBER_OF_STAGES);
                EnableDarkness = (binaryReader.ReadByte() == 1);
                EnableRocks = (binaryReader.ReadByte() == 1);
                binaryReader.ReadByte(); // padding
                // The posting question is asked again only if the stored choice was to not post;
                // fresh and older saves keep the constructor's true.
                AskToPostScores = !AllowedToPostScores;
            }
            else
            {
                // The logged expected value is 1, not the version Write produces.
                Local.LoLog.WriteLine(
                            "version mismatch (expected={0},found={1})",
                            1,
                            dataVersion);
                // dataSize was read before the version, so skipping it from here lands past this
                // block's payload.
                stream.Seek(dataSize, SeekOrigin.Current);
            }

            // Values loaded through the setters would otherwise leave the object dirty.
            m_dirty = false;
        }




        /// <summary>
        /// Have the settings changed since the last read/write operation?
        /// </summary>
        private bool m_dirty;

        /// <summary>
        /// sound volume
        /// </summary>
        private float m_soundVolume;

        /// <summary>
        /// The language ID.
        /// </summary>
        private LanguageID m_language;

        /// <summary>
        /// Is the player allowed to post scores to the ranking server?
        /// </summary>
        private bool m_allowedToPostScores;

        /// <summary>
        /// Id of the stage to start
        /// </summary>
        private StageID m_stageID;

        /// <summary>
        /// darkness
        /// </summary>
        private bool m_enableDarkness;

        /// <summary>
        /// Show more rocks in levels
        /// </summary>
        private bool m_enableRocks;

    }
}

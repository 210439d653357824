using System;
using System.Linq;
using System.IO;

namespace PsmGame
{
    /// <summary>
    /// The in-game tickets are stored in this object.
    /// Saved with the profile through GameSaveData.
    /// </summary>
    class GameTickets
    {
        /// <summary>
        /// No tickets and locked stages until a saved block is read.
        /// </summary>
        public GameTickets()
        {
            m_allStagesUnlocked = false;
            m_undos = 0;
            m_dynamite = 0;
            m_lights = 0;
        }

        public bool IsDirty
        {
            get
            {
                return m_dirty;
            }
        }


        /// <summary>
        /// Get/set the flag whether all stages are unlocked forever
        /// </summary>
        public bool AllStagesUnlocked
        {
            get
            {
                return m_allStagesUnlocked;
            }

            set
            {
                if (m_allStagesUnlocked != value)
                {
                    m_allStagesUnlocked = value;
                    m_dirty = true;
                }
            }            
        }



        /// <summary>
        /// Get/set the count of undo-tickets
        /// </summary>
        public int Undos
        {
            get
            {
                return m_undos;                
            }

            // Any change, including a negative count, is taken as is and marks the tickets dirty.
            set
            {
                if (m_undos != value)
                {
                    m_undos = value;
                    m_dirty = true;
                }
            }
        }


        /// <summary>
        /// Get/set the count of dynamite-tickets
        /// </summary>
        public int Dynamite
        {
            get
            {
                return m_dynamite;
            }

            set
            {
                if (m_dynamite != value)
                {
                    m_dynamite = value;
                    m_dirty = true;
                }
            }
        }

        /// <summary>
        /// Get/set the count of light-tickets
        /// </summary>
        public int Lights
        {
            get
            {
                return m_lights;
            }

            set
            {
                if (m_lights != value)
                {
                    m_lights = value;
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

            // Readers must keep a branch for every version written; bump this with any layout
            // change.
            int VERSION = 1;
            // Four 4-byte ints follow the header: unlock flag, undos, dynamite, lights, making 16.
            int dataSize = 4 * 4; // 4 int values

            // write payload
            binaryWriter.Write((Int32)dataSize);
            binaryWriter.Write((Int32)VERSION);
            // The unlock flag takes a whole Int32, so the four fields share one width.
            binaryWriter.Write((int) ((AllStagesUnlocked) ? 1 : 0));
            binaryWriter.Write((Int32)Undos);
            binaryWriter.Write((Int32)Dynamite);
            binaryWriter.Write((Int32)Lights);

            // Flushes only the writer's buffer; the caller still flushes the stream.
            binaryWriter.Flush();
            m_dirty = false;
        }


        /// <summary>
        /// Reads the structure from the given stream and resets the dirty flag.
        /// </summary>
        /// <param name="stream">data input stream</param>
        public void Read(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);

            Int32 dataSize = binaryReader.ReadInt32();
            Int32 dataVersion = binaryReader.ReadInt32();

            // Only an exact 1 counts as unlocked; any other stored value reads as locked.
            if (dataVersion == 1)
            {
                AllStagesUnlocked = (binaryReader.ReadInt32() == 1);
                Undos = binaryReader.ReadInt32();
                Dynamite = binaryReader.ReadInt32();
                Lights = binaryReader.ReadInt32();
            }
            else
            {
                Local.LoLog.WriteLine(
                            "version mismatch (expected={0},found={1})",
                            1,
                            dataVersion);
                // Skips an unknown payload using the size written before the version, leaving the
                // stream at the next block.
                stream.Seek(dataSize, SeekOrigin.Current);
            }

            // Cleared after loading because the setters above mark the object dirty.
            m_dirty = false;
        }




        /// <summary>
        /// Have the settings changed since the last read/write operation?
        /// </summary>
        private bool m_dirty;

        /// <summary>
        /// flag whether all stages are unlocked forever
        /// </summary>
        private bool m_allStagesUnlocked;

        /// <summary>
        /// Count of undo-tickets
        /// </summary>
        private int m_undos;

        /// <summary>
        /// Count of dynamite tickets
        /// </summary>
        private int m_dynamite;

        /// <summary>
        /// Count of light tickets
        /// </summary>
        private int m_lights;
    }
}

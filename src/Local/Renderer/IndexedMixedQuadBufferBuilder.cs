/*
 * Builds vertex and index arrays for drawing textured, tinted rectangles as indexed triangle
 * lists, with each rectangle given by two opposite corners. The constructor sizes both arrays for
 * a fixed quad capacity and fills the index array once, so adding a quad only writes vertices.
 * Callers check CanAddQuad, then call AddQuad, which writes four vertices and advances the index
 * count by six. Vertices, Indices, VertexCount and IndexCount are then read for drawing, and Reset
 * rewinds the counts so the same arrays are refilled. An optional matrix, set through SetTransform
 * and switched on by SetTransformEnable, is applied to the corners before they are stored.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Local.Renderer
{
    internal class IndexedMixedQuadBufferBuilder
    {
        /// <summary>
        /// Next vertex slot that AddVertex writes, and the count reported to callers.
        /// </summary>
        private int m_vertexCount;
        private int m_vertexElementIndex;
        /// <summary>
        /// Indices used by the quads added so far; the index values are prebuilt, so this only
        /// grows by six per quad.
        /// </summary>
        private int m_indexCount;

        /// <summary>
        /// Capacity derived from maxQuads: four vertices and six indices per quad.
        /// </summary>
        private int m_maxVertices;
        private int m_maxIndices;

        private MixedVertex[] m_vertices;
        private ushort[] m_vertexIndices;

        /// <summary>
        /// Two Short2 formats and one UByte4N format, which AddVertex fills with position, texture
        /// coordinate and color.
        /// </summary>
        private readonly VertexFormat[] c_vertexFormat = new VertexFormat[]
        {
            Sce.PlayStation.Core.Graphics.VertexFormat.Short2,
            Sce.PlayStation.Core.Graphics.VertexFormat.Short2,
            Sce.PlayStation.Core.Graphics.VertexFormat.UByte4N
        };

        // Vertex Transform
        private bool m_transformEnabled;
        /// <summary>
        /// Used by AddQuad only while m_transformEnabled is true; stays identity until SetTransform
        /// is called.
        /// </summary>
        private Matrix4 m_transform;

        // Color
        private UByte4 m_color;
        /// <summary>
        /// Scratch vector reused for the four corner transforms in AddQuad.
        /// </summary>
        private Vector4 m_workCorner;

        public IndexedMixedQuadBufferBuilder(int maxQuads)
        {
            // For example, maxQuads 100 gives 400 vertices and 600 indices; indices are ushort, so
            // vertex offsets past 65535 wrap, which keeps maxQuads at or below 16384.
            m_maxVertices = maxQuads * 4;
            m_maxIndices = maxQuads * 3 * 2;

            m_vertices = new MixedVertex[m_maxVertices];
            m_vertexIndices = new ushort[m_maxIndices];
            // The index buffer is written only here; AddQuad never touches indices.
            GenerateQuadIndexBuffer(maxQuads, m_vertexIndices);

            m_transformEnabled = false;
            m_transform = Matrix4.Identity;

            Reset();
        }

        public VertexFormat[] VertexFormat
        {
            get { return c_vertexFormat; }
        }

        public MixedVertex[] Vertices
        {
            get { return m_vertices; }
        }

        public ushort[] Indices
        {
            get { return m_vertexIndices; }
        }

        public int VertexCount
        {
            get { return m_vertexCount; }
        }

        public int IndexCount
        {
            get { return m_indexCount; }
        }

        /// <summary>
        /// Only the counters are rewound: old vertex data stays in the array until overwritten, and
        /// the transform and color keep their values.
        /// </summary>
        public void Reset()
        {
            m_vertexCount = 0;
            m_vertexElementIndex = 0;
            m_indexCount = 0;
        }

        public void SetTransformEnable(bool enable)
        {
            m_transformEnabled = enable;
        }

        public void SetTransform(Matrix4 matrix)
        {
            m_transform = matrix;
        }

        /// <summary>
        /// Quad i uses vertices 4i to 4i+3, split into triangles (0,1,2) and (2,1,3) that share the
        /// edge between vertices 1 and 2; quad 1 gives 4,5,6,6,5,7.
        /// </summary>
        private static void GenerateQuadIndexBuffer( int maxQuads, ushort[] indices )
        {
            int indexCount = 0;
            int vertexOffset = 0;

            for (int i = 0; i < maxQuads; ++i)
            {
                indices[indexCount++] = (ushort) (vertexOffset + 0);
                indices[indexCount++] = (ushort) (vertexOffset + 1);
                indices[indexCount++] = (ushort) (vertexOffset + 2);
                indices[indexCount++] = (ushort) (vertexOffset + 2);
                indices[indexCount++] = (ushort) (vertexOffset + 1);
                indices[indexCount++] = (ushort) (vertexOffset + 3);
                vertexOffset += 4;
            }
        }

        /// <summary>
        /// No capacity check here: writing past m_maxVertices throws IndexOutOfRangeException, so
        /// callers must test CanAddQuad first.
        /// </summary>
        private void AddVertex(short positionX, short positionY, short texCoordU, short texCoordV)
        {
            m_vertices[m_vertexCount].Position.X = positionX;
            m_vertices[m_vertexCount].Position.Y = positionY;

            m_vertices[m_vertexCount].TexCoord.X = texCoordU;
            m_vertices[m_vertexCount].TexCoord.Y = texCoordV;

            m_vertices[m_vertexCount].Color = m_color;

            ++m_vertexCount;
        }

        public bool CanAddQuad()
        {
            return ((m_vertexCount + 4 <= m_maxVertices) && (m_indexCount + 6 <= m_maxIndices));
        }

        public void AddQuad(int positionX1, int positionY1, float texCoordU1, float texCoordV1, int positionX2, int positionY2, float texCoordU2, float texCoordV2, float[] color)
        {
            // Convert the color information.
            short positionX1Out, positionY1Out, positionX2Out, positionY2Out, positionX3Out, positionY3Out, positionX4Out, positionY4Out;
            // Texture coordinates in 0..1 are scaled to shorts and truncated: 1.0 gives 32767 and
            // 0.5 gives 16383.
            short texCoordU1To = (short)(texCoordU1 * 32767.0f);
            short texCoordV1To = (short)(texCoordV1 * 32767.0f);
            short texCoordU2To = (short)(texCoordU2 * 32767.0f);
            short texCoordV2To = (short)(texCoordV2 * 32767.0f);
            // Channels summing to exactly 4 take the white shortcut; otherwise each is scaled by
            // 255 and truncated, so 0.5 gives 127. The array must hold at least four values.
            if ((color[0] + color[1] + color[2] + color[3]) != 4.0f)
            {
                byte rgba0 = (byte)(color[0] * 255.0f);
                byte rgba1 = (byte)(color[1] * 255.0f);
                byte rgba2 = (byte)(color[2] * 255.0f);
                byte rgba3 = (byte)(color[3] * 255.0f);
                m_color.X = rgba0;
                m_color.Y = rgba1;
                m_color.Z = rgba2;
                m_color.W = rgba3;
            }
            else
            {
                m_color.X = 255;
                m_color.Y = 255;
                m_color.Z = 255;
                m_color.W = 255;
            }

            if (!m_transformEnabled)
            {
                // Untransformed corners are cast straight to short, so values outside
                // -32768..32767 wrap.
                short origin1X = (short)positionX1;
                short origin1Y = (short)positionY1;
                short origin2X = (short)positionX2;
                short origin2Y = (short)positionY2;
                positionX1Out = origin1X;
                positionY1Out = origin1Y;
                positionX2Out = origin1X;
                positionY2Out = origin2Y;
                positionX3Out = origin2X;
                positionY3Out = origin1Y;
                positionX4Out = origin2X;
                positionY4Out = origin2Y;
            }
            else
            {
                // Each corner is set from m_workCorner by changing one coordinate at a time,
                // giving the order (x1,y1), (x1,y2), (x2,y2), (x2,y1). The results are stored as
                // out1, out2, out4 and out3, so they match the untransformed layout. Only X and Y
                // are kept, truncated to short, and W is not divided out.
                float z = 0.0f;
                float w = 1.0f;
                
                m_workCorner.X = positionX1;
                m_workCorner.Y = positionY1;
                m_workCorner.Z = z;
                m_workCorner.W = w;
                Vector4 positionOut1 = Matrix4.Transform(m_transform, m_workCorner);

                m_workCorner.Y = positionY2;
                Vector4 positionOut2 = Matrix4.Transform(m_transform, m_workCorner);
                
                m_workCorner.X = positionX2;
                Vector4 positionOut4 = Matrix4.Transform(m_transform, m_workCorner);

                m_workCorner.Y = positionY1;
                Vector4 positionOut3 = Matrix4.Transform(m_transform, m_workCorner);
                
                positionX1Out = (short)positionOut1.X;
                positionY1Out = (short)positionOut1.Y;
                positionX2Out = (short)positionOut2.X;
                positionY2Out = (short)positionOut2.Y;
                positionX3Out = (short)positionOut3.X;
                positionY3Out = (short)positionOut3.Y;
                positionX4Out = (short)positionOut4.X;
                positionY4Out = (short)positionOut4.Y;
            }

            // The indices for this quad already exist in the buffer, so the count just moves
            // forward to include them.
            m_indexCount += 6;
            // The order pairs corners with coordinates: (x1,y1) with (u1,v1), (x1,y2) with
            // (u1,v2), (x2,y1) with (u2,v1), and (x2,y2) with (u2,v2). This matches the index
            // pattern.
            AddVertex(positionX1Out, positionY1Out, texCoordU1To, texCoordV1To);
            AddVertex(positionX2Out, positionY2Out, texCoordU1To, texCoordV2To);
            AddVertex(positionX3Out, positionY3Out, texCoordU2To, texCoordV1To);
            AddVertex(positionX4Out, positionY4Out, texCoordU2To, texCoordV2To);
        }

        private static Vector4 Multiply(Vector4 position, Matrix4 transform)
        {
            return Matrix4.Transform(transform, position);
        }
    }
}

using System;
using OGLEngine.Math;

using OGLEngine.Native;

namespace OGLEngine.Mesh
{
    /// <summary>
    /// Holds one mesh uploaded to GPU memory. The handles stay valid until Dispose deletes them.
    /// </summary>
    public class CompiledMesh : IDisposable
    {
        /*
         * Contains the vertex position, normal and texture coordinate data, one block after the other.
         */
        internal readonly int Vbo;

        /*
         * Contains the OpenGL buffer object for a 8-, 16-, or 32-bit index buffer.
         */
        internal readonly int Ibo;
        /// <summary>
        /// Element type of the index buffer, chosen by InitIbo from VertexCount. Draw calls must
        /// pass this same type.
        /// </summary>
        internal readonly GLEnum IboType;

        internal readonly int Vao;

        /*
         * Contains minimum and maximum of positions for the x, y and z coordinates.
         */
        public readonly Rect3D BoundingBox = new Rect3D();

        /*
         * The number of vertices in the VBOs.
         */
        public readonly int VertexCount;

        /*
         * The number of indices in the index buffer.
         */
        public readonly int IndexCount;

        /*
         * The rest are just copies of important parameters of the original mesh.
         */
        public readonly bool AutoNormals;
        public readonly bool Textured;
        public readonly bool CullFacing;

        /*
         * This method uploads the given index array to the VBO and returns the type
         * of the array, which depends on the number of vertices.
         */
        private GLEnum InitIbo(uint[] indices)
        {
            Engine.GL.BindBuffer(GLEnum.ELEMENT_ARRAY_BUFFER, Ibo);

            GLEnum iboType;

            // Picks the smallest type that can hold the highest index, VertexCount - 1. A
            // 36-vertex cube gets bytes, and the 33 * 17 = 561 vertices of a UVSphere(32) get
            // shorts.
            if (VertexCount < 256)
            {
                iboType = GLEnum.UNSIGNED_BYTE;
            }
            else if (VertexCount < 65536)
            {
                iboType = GLEnum.UNSIGNED_SHORT;
            }
            else
            {
                iboType = GLEnum.UNSIGNED_INT;
            }

            switch (iboType)
            {
                case GLEnum.UNSIGNED_BYTE:
                {
                    var data = new byte[IndexCount];
                    for (uint i = 0; i < IndexCount; i++)
                    {
                        data[i] = (byte)indices[i];
                    }

                    Engine.GL.BufferData(GLEnum.ELEMENT_ARRAY_BUFFER, new IntPtr(data.Length), data, GLEnum.STATIC_DRAW);
                    break;
                }

                case GLEnum.UNSIGNED_SHORT:
                {
                    var data = new ushort[IndexCount];
                    for (uint i = 0; i < IndexCount; i++)
                    {
                        data[i] = (ushort)indices[i];
                    }

                    // Sizes are given in bytes, hence the factor 2 here and 4 for ints.
                    Engine.GL.BufferData(GLEnum.ELEMENT_ARRAY_BUFFER, new IntPtr(data.Length * 2), data, GLEnum.STATIC_DRAW);
                    break;
                }

                case GLEnum.UNSIGNED_INT:
                {
                    var data = indices;
                    Engine.GL.BufferData(GLEnum.ELEMENT_ARRAY_BUFFER, new IntPtr(data.Length * 4), data, GLEnum.STATIC_DRAW);
                    break;
                }
            }

            return iboType;
        }

        /*
         * This method uploads the given array to the VBO.
         */
        private void InitVbo(float[,] positions, float[,] normals, float[,] texCoords)
        {
            // The data is stored as three separate blocks, not as interleaved vertices. Positions
            // come first, normals start at byte 12 * VertexCount and texture coordinates at byte
            // 24 * VertexCount, so 36 vertices give offsets 432 and 864. Each source array must be
            // non-null and hold VertexCount rows of 3, 3 and 2 floats.
            var data = new float[8 * VertexCount];

            Buffer.BlockCopy(positions, 0, data, 0, 3 * VertexCount * 4);
            Buffer.BlockCopy(normals, 0, data, 3 * VertexCount * 4, 3 * VertexCount * 4);
            Buffer.BlockCopy(texCoords, 0, data, 6 * VertexCount * 4, 2 * VertexCount * 4);

            Engine.GL.BindBuffer(GLEnum.ARRAY_BUFFER, Vbo);
            Engine.GL.BufferData(GLEnum.ARRAY_BUFFER, new IntPtr(data.Length * 4), data, GLEnum.STATIC_DRAW);
        }

        /*
         * This method describes the vertex data layout of the Vbo to the VAO.
         */
        private void SetVertexAttributes()
        {
            // enable vertex position:
            Engine.GL.EnableVertexAttribArray(0);
            // Stride 0 means tightly packed, and the offsets must match the block layout written
            // by InitVbo. Slots 0 and 2 match the attribute locations bound in FixedColorShader.
            Engine.GL.VertexAttribPointer(0, 3, GLEnum.FLOAT, true, 0, 0);

            // enable vertex normals:
            Engine.GL.EnableVertexAttribArray(1);
            Engine.GL.VertexAttribPointer(1, 3, GLEnum.FLOAT, true, 0, 3 * VertexCount * 4);

            // enable vertex texture coordinates:
            Engine.GL.EnableVertexAttribArray(2);
            Engine.GL.VertexAttribPointer(2, 2, GLEnum.FLOAT, true, 0, 6 * VertexCount * 4);
        }

        internal CompiledMesh(MeshData mesh, uint[] indices, float[,] positions, float[,] normals, float[,] texCoords)
        {
            Vbo = Engine.GL.GenBuffer();
            Ibo = Engine.GL.GenBuffer();
            Vao = Engine.GL.GenVertexArray();

            // Both counts must be set before InitVbo and InitIbo, which size their arrays from
            // them.
            VertexCount = positions.GetLength(0);
            IndexCount = indices.Length;

            AutoNormals = mesh.AutoNormals;
            Textured = mesh.Textured;
            CullFacing = mesh.CullFacing;

            InitVbo(positions, normals, texCoords);
            IboType = InitIbo(indices);

            // The attribute pointers record the buffer bound to ARRAY_BUFFER. That is still Vbo,
            // because InitIbo only rebinds ELEMENT_ARRAY_BUFFER.
            Engine.GL.BindVertexArray(Vao);
            SetVertexAttributes();

            mesh.ComputeBoundingBox(BoundingBox);
        }

        /*
         * This method deallocates the OpenGL objects in the graphics memory.
         */
        public void Dispose()
        {
            Engine.GL.DeleteBuffer(Vbo);
            Engine.GL.DeleteBuffer(Ibo);
            Engine.GL.DeleteVertexArray(Vao);
        }
    }
}

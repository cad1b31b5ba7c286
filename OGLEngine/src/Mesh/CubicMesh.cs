using OGLEngine.Math;
using System;

namespace OGLEngine.Mesh
{
    /// <summary>
    /// Another helper class for computing cube meshes
    /// Provides abstract method for computing a single side mesh
    /// </summary>
    public abstract class CubicMesh : MeshData
    {
        // transformation matrizes to compute each cube side mesh out of this side
        private static readonly Matrix4D[] transforms = new Matrix4D[] { new Matrix4D().RotateY(270).Round(), new Matrix4D().RotateY(90).Round(), new Matrix4D().RotateX(90).Round(), new Matrix4D().RotateX(-90).Round(), new Matrix4D().RotateY(180).Round(), new Matrix4D() };

        /// <summary>
        /// Computes the cube mesh based on a implemented side mesh
        /// </summary>
        protected void Create(int sideIndexCount, int sideVertexCount, bool normals, bool texCoords)
        {
            // initialize mesh arrays
            Indices   = new uint[6 * sideIndexCount];
            Positions = new float[6 * sideVertexCount, 3];
            // Normals and TexCoords stay null when not requested, so implementations must check
            // the flags before writing them.
            Normals   = normals   ? new float[6 * sideVertexCount, 3] : null;
            TexCoords = texCoords ? new float[6 * sideVertexCount, 2] : null;

            // compute indices
            ComputeSingleSideIndices();
            // ComputeSingleSideIndices fills only the first sideIndexCount entries. Each later
            // side copies them, shifted by its vertex offset. With 4 vertices per side, index 1 of
            // side 2 becomes 9.
            for (int i = 1; i < 6; i++)
                for (int j = 0; j < sideIndexCount; j++)
                    Indices[i * sideIndexCount + j] = Indices[j] + (uint)(i * sideVertexCount);

            // compute vertices and transform
            for (int i = 0; i < 6; i++)
            {
                // Side i is transformed with transforms[i], so the order of the transforms array
                // pairs each entry with the Direction whose value is i.
                var side = (Direction)(uint)i;
                int offset = i * sideVertexCount;

                // Implementations write untransformed vertices into slots offset to offset +
                // sideVertexCount - 1, which are then transformed in place. The last transform is
                // the identity, so side 5 keeps its vertices as computed.
                ComputeSingleSideVertices(side, offset, normals, texCoords);
                for (int j = 0; j < sideVertexCount; j++)
                {
                    // positions
                    transforms[i].ApplyToPoint(ref Positions[offset + j, 0], ref Positions[offset + j, 1], ref Positions[offset + j, 2]);

                    // normals
                    if (normals)
                        transforms[i].ApplyToDirVector(ref Normals[offset + j, 0], ref Normals[offset + j, 1], ref Normals[offset + j, 2]);
                }
            }
        }

        /// <summary>
        /// Creates indices for a single cube side spanning four vertices
        /// </summary>
        protected abstract void ComputeSingleSideIndices();

        /// <summary>
        /// Creates vertices for a single cube side mesh spanning four vertices
        /// </summary>
        /// <param name="dir">The side  that should be computed</param>
        /// <param name="offset">Index offset in the mesh arrays</param>
        /// <param name="normals">Indicates if normals should be created</param>
        /// <param name="tex">Indicates if texture coords should be created</param>
        protected abstract void ComputeSingleSideVertices(Direction dir, int offset, bool normals, bool tex);
    }
}

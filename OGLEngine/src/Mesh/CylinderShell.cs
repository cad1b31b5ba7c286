using System;

namespace OGLEngine.Mesh
{
    /// <summary>
    /// Open tube of radius 1 and height 1, with no caps. It has two rings of subdivisions + 1
    /// vertices, ring 0 at y = 0 and ring 1 at y = 1.
    /// </summary>
    public class CylinderShell : MeshData
    {
        /*
         * This constructor builds a cylinder mesh with the given subdivisions, and if a flat shaded
         * cylinder is needed, specified by the second parameter.
         */
        public CylinderShell(int subdivisions, bool flat = false)
        {
            // the number of indices in the cylinder hull:
            int triangles = subdivisions * 6;
            // the number of vertices per ring and overall:
            int ringSize = subdivisions + 1;
            // With subdivisions = 16 this gives 96 indices and 34 vertices.
            int size = 2 * ringSize;

            // initialize mesh arrays:
            Indices = new uint [triangles];
            Positions = new float[size, 3];
            Normals = flat ? null : new float[size, 3];
            TexCoords = new float[size, 2];

            CullFacing = true;

            // define vertex indices:

            for (int x = 0; x < subdivisions; x++)
            {
                // Two triangles per segment, with the same winding as the hull of Cylinder.
                int pos = x * 6;
                Indices[pos] = (uint)x;
                Indices[pos + 1] = (uint)ringSize + (uint)x;
                Indices[pos + 2] = (uint)ringSize + (uint)x + 1;
                Indices[pos + 3] = (uint)ringSize + (uint)x + 1;
                Indices[pos + 4] = (uint)x + 1;
                Indices[pos + 5] = (uint)x;
            }

            // define vertex coordinates:

            for (int x = 0; x <= subdivisions; x++)
            {
                // The last column repeats the first position so that u reaches 1 at the seam
                // instead of wrapping back to 0.
                int[] pos = new int[2];
                for (int y = 0; y < 2; y++)
                {
                    pos[y] = y * ringSize + x;
                }

                // Starts at (0, -1) in x and z and goes around once.
                double a = 2.0 * System.Math.PI * x / subdivisions;
                float cosA = (float)System.Math.Sin(a);
                float sinA = -(float)System.Math.Cos(a);

                Positions[pos[0], 0] = cosA;
                Positions[pos[1], 0] = cosA;

                Positions[pos[0], 1] = 0;
                Positions[pos[1], 1] = 1;

                Positions[pos[0], 2] = sinA;
                Positions[pos[1], 2] = sinA;

                if (!flat)
                {
                    // The radial normal is the x, z position itself, which already has length 1.
                    Normals[pos[0], 0] = cosA;
                    Normals[pos[1], 0] = cosA;

                    Normals[pos[0], 1] = 0;
                    Normals[pos[1], 1] = 0;

                    Normals[pos[0], 2] = sinA;
                    Normals[pos[1], 2] = sinA;
                }

                TexCoords[pos[0], 0] = TexCoords[pos[1], 0] = (float)x / (float)subdivisions;

                TexCoords[pos[0], 1] = 0;
                TexCoords[pos[1], 1] = 1;
            }

            // finally compute the normals of a flat shaded cylinder:
            if (flat)
            {
                // Normals was left null for this case and is derived here from the finished
                // positions.
                ComputeNormals(true);
            }
        }
    }
}

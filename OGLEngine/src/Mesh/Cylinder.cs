/*
 * Generates a cylinder of radius 1 from y = 0 to y = 1 as four rings of subdivisions + 1 vertices:
 * ring 0 is the bottom cap, rings 1 and 2 are the bottom and top edges of the hull, and ring 3 is
 * the top cap. Caps and hull use separate vertices, so each can carry its own normal and texture
 * coordinate.
 */
using System;

namespace OGLEngine.Mesh
{
    public class Cylinder : MeshData
    {
        /*
         * This constructor builds a cylinder mesh with the given subdivisions, and if a flat shaded
         * cylinder is needed, specified by the second parameter.
         */
        public Cylinder(int subdivisions, bool flat = false)
        {
            // the number of indices in the cylinder caps and hull:
            int triangles = 2 * (subdivisions - 2) * 3 + subdivisions * 6;
            // the number of vertices per ring and overall:
            int ringSize = subdivisions + 1;
            // For example, 8 subdivisions give ringSize 9, 36 vertices and 2*6*3 + 8*6 = 84
            // indices. The extra vertex per ring repeats angle 0 at angle 2π, so the seam can
            // carry its own texture coordinate.
            int size = 4 * ringSize;

            // initialize mesh arrays:
            Indices = new uint [triangles];
            Positions = new float[size, 3];
            Normals = flat ? null : new float[size, 3];
            TexCoords = new float[size, 2];

            CullFacing = true;

            // define vertex indices:

            for (int x = 0; x < subdivisions - 2; x++)
            {
                int pos = x * 3;
                Indices[pos] = 0;
                Indices[pos + 1] = (uint)x + 1;
                Indices[pos + 2] = (uint)x + 2;

                // The top cap lists the same fan in reverse order, so its triangles wind opposite
                // to the bottom cap's and face the other way.
                pos = (subdivisions - 2) * 3 + x * 3;
                Indices[pos] = (uint)(3 * ringSize);
                Indices[pos + 1] = (uint)(3 * ringSize + x + 2);
                Indices[pos + 2] = (uint)(3 * ringSize + x + 1);
            }

            for (int x = 0; x < subdivisions; x++)
            {
                // Each hull segment is a quad of two triangles joining vertices x and x + 1 of
                // ring 1 (bottom) and ring 2 (top).
                int pos = 2 * (subdivisions - 2) * 3 + x * 6;
                Indices[pos] = (uint)(ringSize + x);
                Indices[pos + 1] = (uint)(2 * ringSize + x);
                Indices[pos + 2] = (uint)(2 * ringSize + x + 1);
                Indices[pos + 3] = (uint)(2 * ringSize + x + 1);
                Indices[pos + 4] = (uint)(ringSize + x + 1);
                Indices[pos + 5] = (uint)(ringSize + x);
            }

            // define vertex coordinates:

            for (int x = 0; x <= subdivisions; x++)
            {
                int[] pos = new int[4];
                for (int y = 0; y < 4; y++)
                {
                    pos[y] = y * ringSize + x;
                }

                double a = 2.0 * System.Math.PI * x / subdivisions;
                float cosA = (float)System.Math.Sin(a);
                // At x = 0 these give cosA = 0 and sinA = -1, so the first vertex sits at (0, y,
                // -1), and the angle steps around the y axis from there.
                float sinA = -(float)System.Math.Cos(a);

                Positions[pos[0], 0] = Positions[pos[1], 0] = Positions[pos[2], 0] = Positions[pos[3], 0] = cosA;

                Positions[pos[0], 1] = Positions[pos[1], 1] = 0;
                Positions[pos[2], 1] = Positions[pos[3], 1] = 1;

                Positions[pos[0], 2] = Positions[pos[1], 2] = Positions[pos[2], 2] = Positions[pos[3], 2] = sinA;

                if (!flat)
                {
                    Normals[pos[0], 0] = Normals[pos[3], 0] = 0;
                    Normals[pos[1], 0] = Normals[pos[2], 0] = cosA;

                    Normals[pos[0], 1] = -1;
                    Normals[pos[1], 1] = Normals[pos[2], 1] = 0;
                    Normals[pos[3], 1] = 1;

                    Normals[pos[0], 2] = Normals[pos[3], 2] = 0;
                    Normals[pos[1], 2] = Normals[pos[2], 2] = sinA;
                }

                TexCoords[pos[0], 0] = TexCoords[pos[3], 0] = (cosA + 1.0f) / 2.0f;
                // Cap vertices map the circle into the unit texture square, while the hull's u
                // coordinate runs from 0 to 3 along the circumference.
                TexCoords[pos[1], 0] = TexCoords[pos[2], 0] = 3.0f * x / subdivisions;

                TexCoords[pos[0], 1] = TexCoords[pos[3], 1] = (sinA + 1.0f) / 2.0f;
                TexCoords[pos[1], 1] = 0;
                TexCoords[pos[2], 1] = 1;
            }

            // finally compute the normals of a flat shaded cylinder:
            if (flat)
            {
                // ComputeNormals(true) runs only after every position is set, because in flat mode
                // the normals come from it.
                ComputeNormals(true);
            }
        }
    }
}

using System;

namespace OGLEngine.Mesh
{
    /// <summary>
    /// Unit sphere centred at the origin, built as a grid of subdivisions + 1 columns by n + 1 rows
    /// with n = subdivisions / 2; an odd count is rounded down. For example, subdivisions = 16
    /// gives n = 8, 768 indices and 17 * 9 = 153 vertices.
    /// </summary>
    public class UVSphere : MeshData
    {
        /*
         * This constructor builds a sphere with the given subdivisions, and if a flat shaded
         * sphere is needed, specified by the second parameter.
         */
        public UVSphere(int subdivisions, bool flat = false)
        {
            // subdivisions must be even:
            int n = subdivisions / 2;

            // the number of indices in the sphere hull:
            int triangles = subdivisions * n * 6;
            // the number of vertices in the sphere:
            int size = (subdivisions + 1) * (n + 1);

            // initialize mesh arrays:
            Indices = new uint [triangles];
            Positions = new float[size, 3];
            Normals = flat ? null : new float[size, 3];
            TexCoords = new float[size, 2];

            CullFacing = true;

            // define vertex indices:

            for (int y = 0; y < n; y++)
            {
                for (int x = 0; x < subdivisions; x++)
                {
                    // Each grid cell between row y and row y + 1 becomes two triangles.
                    int pos = (y * subdivisions + x) * 6;

                    Indices[pos] = (uint)(y * (subdivisions + 1) + x);
                    Indices[pos + 1] = (uint)((y + 1) * (subdivisions + 1) + x);
                    Indices[pos + 2] = (uint)((y + 1) * (subdivisions + 1) + (x + 1));
                    Indices[pos + 3] = (uint)((y + 1) * (subdivisions + 1) + (x + 1));
                    Indices[pos + 4] = (uint)(y * (subdivisions + 1) + (x + 1));
                    Indices[pos + 5] = (uint)(y * (subdivisions + 1) + x);
                }
            }

            // define vertex coordinates:

            for (int y = 0; y <= n; y++)
            {
                for (int x = 0; x <= subdivisions; x++)
                {
                    double longitude = 2.0 * System.Math.PI * x / subdivisions;
                    // Latitude runs from -pi/2 at y = 0, the bottom pole at position y = -1, up to
                    // pi/2 at y = n.
                    double latitude = System.Math.PI * ((double)y / n - 0.5);

                    // cosine of the latitude:
                    float cosLat = (float)System.Math.Cos(latitude);

                    // The rows at the poles hold subdivisions + 1 vertices at the same point, each
                    // with its own u.
                    int pos = y * (subdivisions + 1) + x;
                    // x coordinate:
                    float xCoord = (float)System.Math.Sin(longitude) * cosLat;
                    // y coordinate:
                    float y_Coord = (float)System.Math.Sin(latitude);
                    // z coordinate:
                    float zCoord = -(float)System.Math.Cos(longitude) * cosLat;

                    Positions[pos, 0] = xCoord;
                    Positions[pos, 1] = y_Coord;
                    Positions[pos, 2] = zCoord;

                    if (!flat)
                    {
                        // On a unit sphere the normal equals the position.
                        Normals[pos, 0] = xCoord;
                        Normals[pos, 1] = y_Coord;
                        Normals[pos, 2] = zCoord;
                    }

                    // u runs from 0 to 2 around the sphere, and v runs from 0 to 1 from bottom to
                    // top.
                    TexCoords[pos, 0] = (2.0f * x) / subdivisions;
                    TexCoords[pos, 1] = ((float)y) / n;
                }
            }

            // finally compute the normals of a flat shaded sphere:
            if (flat)
            {
                ComputeNormals(true);
            }
        }
    }
}

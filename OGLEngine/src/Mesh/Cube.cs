/*
 * Defines a cube spanning 0 to 1 on each axis as 36 unindexed vertices, with two triangles per
 * face. Each face maps the whole texture from (0,0) to (1,1).
 */
namespace OGLEngine.Mesh
{
    public class Cube : MeshData
    {
        /*
         * The vertex arrays of this mesh.
         */
        private static float[,] positions = {
            {0, 0, 0}, {0, 1, 0}, {1, 1, 0}, {1, 1, 0}, {1, 0, 0}, {0, 0, 0},   // front face
            {1, 0, 0}, {1, 1, 0}, {1, 1, 1}, {1, 1, 1}, {1, 0, 1}, {1, 0, 0},   // right face
            {1, 0, 1}, {1, 1, 1}, {0, 1, 1}, {0, 1, 1}, {0, 0, 1}, {1, 0, 1},   // back face
            {0, 0, 1}, {0, 1, 1}, {0, 1, 0}, {0, 1, 0}, {0, 0, 0}, {0, 0, 1},   // left face
            {0, 0, 0}, {1, 0, 0}, {1, 0, 1}, {1, 0, 1}, {0, 0, 1}, {0, 0, 0},   // bottom face
            {0, 1, 0}, {0, 1, 1}, {1, 1, 1}, {1, 1, 1}, {1, 1, 0}, {0, 1, 0},   // top face
        };

        private static float[,] texCoords = {
            {0, 0}, {0, 1}, {1, 1}, {1, 1}, {1, 0}, {0, 0},
            {0, 0}, {0, 1}, {1, 1}, {1, 1}, {1, 0}, {0, 0},
            {0, 0}, {0, 1}, {1, 1}, {1, 1}, {1, 0}, {0, 0},
            {0, 0}, {0, 1}, {1, 1}, {1, 1}, {1, 0}, {0, 0},
            {0, 0}, {0, 1}, {1, 1}, {1, 1}, {1, 0}, {0, 0},
            {0, 0}, {0, 1}, {1, 1}, {1, 1}, {1, 0}, {0, 0},
        };

        /*
         * This constructor builds the mesh.
         */
        public Cube()
        {
            // The static arrays are cloned so that editing one cube's vertex data leaves other
            // cubes unchanged. ComputeNormals works from these positions, so it must run after
            // they are assigned.
            Positions = (float[,])positions.Clone();
            TexCoords = (float[,])texCoords.Clone();

            CullFacing = true;

            ComputeNormals();
        }
    }
}

namespace OGLEngine.Mesh
{
    /// <summary>
    /// Unit square in the y = 0 plane from (0,0,0) to (1,0,1), made of two unindexed triangles.
    /// </summary>
    public class Quad : MeshData
    {
        /*
         * The vertex arrays of this mesh.
         */
        private static float[,] positions = {
            {0, 0, 0}, {0, 0, 1}, {1, 0, 1}, {1, 0, 1}, {1, 0, 0}, {0, 0, 0},
        };
        private static float[,] texCoords = {
            {0, 0}, {0, 1}, {1, 1}, {1, 1}, {1, 0}, {0, 0},
        };

        /*
         * This constructor builds a quad mesh with front and back faces or only front face
         * depending on the parameter.
         */
        public Quad(bool frontAndBack = true)
        {
            Positions = (float[,])positions.Clone();
            TexCoords = (float[,])texCoords.Clone();

            // Turning culling off is what makes the back side visible; the vertices are the same
            // either way.
            CullFacing = !frontAndBack;

            ComputeNormals();
        }
    }
}

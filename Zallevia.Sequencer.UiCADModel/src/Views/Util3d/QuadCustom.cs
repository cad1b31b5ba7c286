/*
 * A unit square in the XZ plane at y = 0, built from two triangles (six vertices) with matching
 * texture coordinates.
 */
using OGLEngine.Mesh;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class QuadCustom : MeshData
    {
        private static float[,] positions = {
        {0.0f,  0.0f,  0.0f},
        {1.0f,  0.0f,  0.0f},
        {1.0f,  0.0f,  1.0f},
        {1.0f,  0.0f,  1.0f},
        {0.0f,  0.0f,  1.0f},
        {0.0f,  0.0f,  0.0f}
    };

        private static float[,] texCoords = {
        {0.0f, 0.0f},
        {1.0f, 0.0f},
        {1.0f, 1.0f},
        {1.0f, 1.0f},
        {0.0f, 1.0f},
        {0.0f, 0.0f}
    };

        public QuadCustom(bool frontAndBack = true)
        {
            // Cloned so each instance gets its own arrays instead of sharing the static ones.
            this.Positions = (float[,])positions.Clone();

            this.TexCoords = (float[,])texCoords.Clone();

            // When frontAndBack is true, culling is turned off.
            this.CullFacing = !frontAndBack;

            this.ComputeNormals(false, false);
        }
    }
}

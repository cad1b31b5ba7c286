/*
 * Checks the order in which a chained Translate(10, 0, 0).RotateZ(90) matrix acts on a cube: each
 * vertex is turned a quarter turn about Z and then moved 10 along X, while the normals are only
 * turned.
 */
using OGLEngine.Math;
using OGLEngine.Mesh;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    public class MatrixTests
    {
        [Fact]
        public void TranslateThenRotateMovesCubeAsEngineExpects()
        {
            var cube = new Cube();
            var original = (float[,])cube.Positions.Clone();

            // For the vertex (1, 0, 0): the turn gives (0, 1, 0), and the move gives (10, 1, 0).
            // That matches 10 − y and x below.
            cube.TransformPositions(new Matrix4D().Translate(10, 0, 0).RotateZ(90));

            for (int i = 0; i < cube.VertexCount; i++)
            {
                Assert.Equal(10 - original[i, 1], cube.Positions[i, 0], 4);
                Assert.Equal(original[i, 0], cube.Positions[i, 1], 4);
                Assert.Equal(original[i, 2], cube.Positions[i, 2], 4);
            }
            // Vertex 6 opens the right face, whose normal (1, 0, 0) turns to (0, 1, 0).
            Assert.Equal(0, cube.Normals[6, 0], 4);
            Assert.Equal(1, cube.Normals[6, 1], 4);
            Assert.Equal(0, cube.Normals[6, 2], 4);
        }
    }
}

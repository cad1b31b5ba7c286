/*
 * Provides a mesh-data accessor whose result is always null.
 */
using OGLEngine.Mesh;

namespace OGLEngine.Loader
{
    public sealed class ModelDataBuilder
    {
        public MeshData GetModelData()
        {
            return null;
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using OGLEngine;
using OGLEngine.Mesh;
using OGLEngine.Native;
using OGLEngine.Windows;
using Zallevia.Sequencer.UiCADModel.Views.Util3d;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// The 3D view's models without a GPU: the shipped model files and the axis parts as the view
    /// loads them, through the engine with a GL provider that does nothing. Rendering, picking (it
    /// reads the viewport and projection from GL) and the view models (Point3D) need Windows.
    /// </summary>
    public class CadTests
    {
        /// <summary>
        /// An IGLProvider whose every call does nothing and returns the default value.
        /// </summary>
        public class NullGl : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Type type = targetMethod.ReturnType;
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        [Fact]
        public void ShippedModelsLoad()
        {
            foreach (string name in new[] { "150209_plattform", "achse_x1", "achse_x2", "achse_y", "achse_z" })
            {
                MeshData[] meshes = Util.LoadModel(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".obj")).ToMeshArray();

                Assert.NotEmpty(meshes);
                Assert.All(meshes, mesh => Assert.True(mesh.Indices.Length >= 3));
                if (name == "achse_x1")
                {
                    Assert.Equal(1000, meshes[0].ComputeBoundingBox().DX, 3);
                }
            }
        }

        [Fact]
        public void AxisPartsAreScaledToMetres()
        {
            var engine = new Engine(DispatchProxy.Create<IGLProvider, NullGl>(), new TaskProcessor(), TextWriter.Null);
            var container = new CadModelContainer();
            bool loaded = false;

            container.LoadModels(engine, () => loaded = true);
            var clock = Stopwatch.StartNew();
            while (!loaded && clock.Elapsed < TimeSpan.FromSeconds(5))
            {
                engine.TaskProcessor.Run();
            }

            Assert.True(loaded);
            Assert.Equal(1.0, container.GetSubEntity(CadModelPart.XAxis1).BoundingBox.DX, 3);
        }
    }
}

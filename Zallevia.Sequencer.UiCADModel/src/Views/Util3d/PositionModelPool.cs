/*
 * Pre-creates small sphere models under the engine root and hands them out and takes them back,
 * tracking each with an in-use flag. Free models stay in the scene but are parked at y = 1000.
 * When no model is free, Obtain grows the pool by ten and tries again.
 */
using System.Collections.Generic;
using OGLEngine;
using OGLEngine.Entities;
using OGLEngine.Math;
using OGLEngine.Mesh;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class PositionModelPool
    {
        public const string PositionModelNamePrefix = "PositionModel";

        /// <summary>
        /// Maps each model to its in-use flag; true means Obtain has handed it out.
        /// </summary>
        Dictionary<SolidModel, bool> _positionModels;
        private Engine _engine;
        private OGLEngine.Math.Vector4D _color;
        public PositionModelPool()
        {
            _positionModels = new Dictionary<SolidModel, bool>();
        }

        public void Init(Engine engine, int size, OGLEngine.Math.Vector4D color)
        {
            _color = color;
            // The stored engine is used later when Obtain grows the pool, so Init must run before
            // Obtain.
            _engine = engine;
            _positionModels.Clear();

            var meshData = CreateMesh();

            for (int i = 0; i < size; i++)
            {
                var model = CreateModel(engine, meshData, i);
                _positionModels.Add(model, false);
                engine.Root.AddChild(model);
            }
        }

        public SolidModel Obtain()
        {
            foreach (var kvp in _positionModels)
            {
                // Returns right after writing the flag, so the enumerator is never advanced after
                // the dictionary has changed.
                if (kvp.Value == false)
                {
                    _positionModels[kvp.Key] = true;

                    return kvp.Key;
                }
            }

            AddModels(_engine, 10);

            // On its next pass the recursive call finds one of the ten new models.
            return Obtain();
        }

        public void Free(SolidModel model)
        {
            // Indexer assignment also adds a model this pool did not create, as a free entry.
            _positionModels[model] = false;
            model.RemoveAllChildren();
            model.Transform.ToIdentity().Translate(0, 1000, 0);
        }

        public void FreeAll()
        {
            var kvpList = new List<SolidModel>();
            foreach (var kvp in _positionModels)
            {
                kvpList.Add(kvp.Key);
                kvp.Key.RemoveAllChildren();
                kvp.Key.Transform.ToIdentity().Translate(0, 1000, 0);
            }


            // Flags are written only after enumeration finishes, because writing them during it
            // could invalidate the enumerator.
            foreach (var solidModel in kvpList)
            {
                _positionModels[solidModel] = false;
            }
        }

        private void AddModels(Engine engine, int count)
        {
            var meshData = CreateMesh();

            // Indexes continue from the current count so that names stay unique. Example: an Init
            // of 5 gives PositionModel0 to 4, and the first growth gives 5 to 14.
            var offset = _positionModels.Count;
            for (int i = offset; i < offset + count; i++)
            {
                var model = CreateModel(engine, meshData, i);
                _positionModels.Add(model, false);
                engine.Root.AddChild(model);
            }
        }

        private CubicSphere CreateMesh()
        {
            // Each call builds one mesh, scaled by 0.003, that every model in the batch shares.
            var meshData = new CubicSphere(6);
            meshData.TransformPositions(new Matrix4D().Scale(0.003f));
            return meshData;
        }

        private SolidModel CreateModel(Engine engine, MeshData meshData, int index)
        {
            var model = new SolidModel(engine, PositionModelNamePrefix + index);

            model.SetData(meshData);
            model.BackColor.Assign(_color);
            model.FrontColor.Assign(_color);
            model.Transform.Translate(0, 1000, 0);

            return model;
        }
    }
}

/*
 * Loads CAD meshes asynchronously through the engine's task processor and keeps the resulting
 * model nodes and render entities. LoadModel loads one main model, rotates it -90 degrees about X,
 * scales it by 0.001, and also splits each of its meshes into a separate node and entity.
 * LoadModels loads four fixed axis files from the Resources folder, each scaled by 0.001. It calls
 * its callback only after all four completions have arrived, in any order. GetSubEntity maps a
 * model part to one of these entities.
 */
using System;
using System.Collections.Generic;
using System.IO;

using OGLEngine;
using OGLEngine.Entities;
using OGLEngine.Loader;
using OGLEngine.Math;
using OGLEngine.Mesh;
using OGLEngine.Windows;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
  public class CadModelContainer
  {
    private ModelNode _cadMainModelNode;
    private Entity _cadMainEntity;

    private ModelNode _cadAxisX1Node;
    private Entity _cadAxisX1Entity;

    private ModelNode _cadAxisX2Node;
    private Entity _cadAxisX2Entity;

    private ModelNode _cadAxisYNode;
    private Entity _cadAxisYEntity;

    private ModelNode _cadAxisZNode;
    private Entity _cadAxisZEntity;

    private List<ModelNode> _subModelNodes;
    private List<Entity> _subEntities; 

    public CadModelContainer()
    {
      _subModelNodes = new List<ModelNode>();
      _subEntities = new List<Entity>();
    }

    /// <summary>
    /// Every part other than the four axes falls back to the main entity. An entity is still null
    /// until its load has completed.
    /// </summary>
    public Entity GetSubEntity(CadModelPart part)
    {
      if (part == CadModelPart.ZAxis)
      {
        return _cadAxisZEntity;
      }
      if (part == CadModelPart.XAxis1)
      {
        return _cadAxisX1Entity;
      }
      if (part == CadModelPart.XAxis2)
      {
        return _cadAxisX2Entity;
      }
      if (part == CadModelPart.YAxis)
      {
        return _cadAxisYEntity;
      }
      return _cadMainEntity; //an entity must be returned
    }

    public void LoadModel(string modelFileName, Engine engine, System.Action callBack)
    {
      Util.LoadModelAsync(modelFileName, engine.TaskProcessor, new System.Action<ModelNode>(
        mn =>
        {
          _cadMainModelNode = mn;

          //rotate mesh
          MeshData[] meshes = mn.ToMeshArray();
          foreach (var meshData in meshes)
          {
            // The positions are transformed before ToEntity, so the main entity and the
            // sub-entities are built from the rotated, scaled data.
            meshData.TransformPositions(new Matrix4D().RotateX(-90.0f).Scale(0.001f));
          }
          _cadMainEntity = mn.ToEntity(engine);

          // Each mesh gets its own node and entity. The lists are never cleared, so repeated calls
          // keep appending.
          foreach (var meshData in meshes)
          {
            var modelNode = new ModelNode(meshData, null);
            _subModelNodes.Add(modelNode);
            _subEntities.Add(modelNode.ToEntity(engine));
          }

          callBack();
        }));
    }

    private int _modelsLoaded;
    private int _modelLoadCount;
    private System.Action _callBackSave;

    public void LoadModels(Engine engine, System.Action callBack)
    {
      // The counter is reset on each call, and the expected count of 4 matches the four loads
      // below.
      _modelsLoaded = 0;
      _modelLoadCount = 4;
      _callBackSave = callBack;

      Util.LoadModelAsync(Path.Combine(AppContext.BaseDirectory, "Resources", "achse_x1.obj"), engine.TaskProcessor, new System.Action<ModelNode>(
        mn =>
        {
          _cadAxisX1Node = mn;

          MeshData[] meshes = mn.ToMeshArray();
          foreach (var meshData in meshes)
          {
            meshData.TransformPositions(new Matrix4D().Scale(0.001f));
          }
          _cadAxisX1Entity = mn.ToEntity(engine);
          InternalMultiModelLoadCallBack();
        }));

      Util.LoadModelAsync(Path.Combine(AppContext.BaseDirectory, "Resources", "achse_x2.obj"), engine.TaskProcessor, new System.Action<ModelNode>(
        mn =>
        {
          _cadAxisX2Node = mn;

          MeshData[] meshes = mn.ToMeshArray();
          foreach (var meshData in meshes)
          {
            meshData.TransformPositions(new Matrix4D().Scale(0.001f));
          }
          _cadAxisX2Entity = mn.ToEntity(engine);
          InternalMultiModelLoadCallBack(); 
        }));

      Util.LoadModelAsync(Path.Combine(AppContext.BaseDirectory, "Resources", "achse_y.obj"), engine.TaskProcessor, new System.Action<ModelNode>(
        mn =>
        {
          _cadAxisYNode = mn;

          MeshData[] meshes = mn.ToMeshArray();
          foreach (var meshData in meshes)
          {
            meshData.TransformPositions(new Matrix4D().Scale(0.001f));
          }
          _cadAxisYEntity = mn.ToEntity(engine);
          InternalMultiModelLoadCallBack();
        }));

      Util.LoadModelAsync(Path.Combine(AppContext.BaseDirectory, "Resources", "achse_z.obj"), engine.TaskProcessor, new System.Action<ModelNode>(
        mn =>
        {
          _cadAxisZNode = mn;

          MeshData[] meshes = mn.ToMeshArray();
          foreach (var meshData in meshes)
          {
            meshData.TransformPositions(new Matrix4D().Scale(0.001f));
          }
          _cadAxisZEntity = mn.ToEntity(engine);
          InternalMultiModelLoadCallBack(); 
        }));
    }

    private void InternalMultiModelLoadCallBack()
    {
      _modelsLoaded++;
      // The saved callback runs when the fourth completion arrives; if any load never completes,
      // it is never invoked.
      if (_modelsLoaded >= _modelLoadCount)
      {
        _callBackSave();
      }
    }
  }
}

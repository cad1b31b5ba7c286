/*
 * Entity backed by a CompiledMesh. SetData stores the mesh and its local bounding box, and the
 * entity's box becomes the children's box plus that local box run through Transform. RenderHitTest
 * binds and draws the mesh with the hit-test shader. mesh stays null until SetData, so rendering
 * needs SetData first.
 */
using OGLEngine.Math;
using OGLEngine.Mesh;
using OGLEngine.Native;

namespace OGLEngine.Entities
{
  public abstract class Model : Entity
  {
    private readonly Rect3D localBBox = new Rect3D();
    /// <summary>
    /// Scratch box: localBBox is copied into it before transforming, so localBBox itself stays in
    /// mesh space.
    /// </summary>
    private readonly Rect3D localBBoxT = new Rect3D();

    protected CompiledMesh mesh { get; private set; }
    public bool Lighten = true;

    public bool Ready => mesh != null;

    protected Model(EntityType type, Engine engine) : base(type, engine)
    {
      mesh = null;
    }

    protected Model(EntityType type, Engine engine, string name) : base(type, engine, name)
    {
      mesh = null;
    }

    protected override void ComputeBoundingBox(ref Rect3D rect)
    {
      base.ComputeBoundingBox(ref rect);
      rect.EnlargeTo(Transform.ApplyToRect(localBBoxT.Assign(localBBox)));
    }

    protected virtual void OnDataSet(MeshData data)
    {
    }

    public Model SetData(MeshData mesh)
    {
      // The MeshData is compiled, or its cached compile reused, before the OnDataSet hook runs.
      SetData(mesh.Compiled);
      OnDataSet(mesh);
      return this;
    }

    public Model SetData(CompiledMesh mesh)
    {
      localBBox.Assign(mesh.BoundingBox);
      this.mesh = mesh;
      InvalidateBoundingBox();
      return this;
    }

    protected void SetTexture()
    {
      Shader.Texture = mesh.Textured ? TextureId : Engine.DefaultTexture;
    }

    internal void RenderHitTest(Matrix4D transform)
    {
      Shader.MatModelView.Assign(transform);
      Shader.ActivateHitTestShader();
      // Culling follows the mesh's own CullFacing flag here, unlike SolidModel.Render, which
      // always enables it.
      if (mesh.CullFacing)
        Engine.GL.Enable(GLEnum.CULL_FACE);
      else
        Engine.GL.Disable(GLEnum.CULL_FACE);
      Engine.GL.BindVertexArray(mesh.Vao);
      Engine.GL.BindBuffer(GLEnum.ELEMENT_ARRAY_BUFFER, mesh.Ibo);
      Engine.GL.DrawElements(GLEnum.TRIANGLES, mesh.IndexCount, mesh.IboType, System.IntPtr.Zero);
    }
  }
}

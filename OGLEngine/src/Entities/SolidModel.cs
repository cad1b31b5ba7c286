/*
 * Draws a solid model in either an opaque or a transparent pass. Render sets the matrices and
 * texture, binds the mesh, then draws it twice, culling the opposite faces each time.
 */
using System;
using OGLEngine.Math;
using OGLEngine.Native;

namespace OGLEngine.Entities
{
  public class SolidModel : Model
  {
    private void RenderModelSide(Vector4D color, GLEnum mode, bool transparent)
    {
      // A side is skipped when its alpha is 0 or when its transparency does not match the pass. It
      // counts as transparent if alpha is below 1 or the texture has alpha, so each visible side
      // lands in exactly one pass.
      if (color.W == 0.0f || (color.W < 1.0f || (Texture != null && Texture.HasAlpha)) != transparent)
        return;
      Shader.Color = color;
      Shader.ActivateTextureShader(Lighten);
      Engine.GL.CullFace(mode);
      Engine.GL.DrawElements(GLEnum.TRIANGLES, mesh.IndexCount, mesh.IboType, IntPtr.Zero);
    }

    public SolidModel(Engine engine) : base(EntityType.MODEL_SOLID, engine)
    {
    }

    public SolidModel(Engine engine, string name) : base(EntityType.MODEL_SOLID, engine, name)
    {
    }

    public void Render(Matrix4D transformCamera, Matrix4D transformEntity, bool transparent)
    {
      Shader.MatModelView.Assign(transformCamera);
      Shader.MatModelView.MultWithMatrix(transformEntity);
      SetTexture();
      Engine.GL.Enable(GLEnum.CULL_FACE);
      Engine.GL.BindVertexArray(mesh.Vao);
      Engine.GL.BindBuffer(GLEnum.ELEMENT_ARRAY_BUFFER, mesh.Ibo);
      RenderModelSide(BackColor, GLEnum.FRONT, transparent);
      RenderModelSide(FrontColor, GLEnum.BACK, transparent);
    }
  }
}

/*
 * Builds a hollow box whose six sides are rectangular frames, each a ring of triangles of width
 * borderWidth around an open middle. The nested Geometry mesh lays out one side's eight vertices
 * and eight triangles per direction. InitGeometry installs that mesh and sets green front and red
 * back colours. InitTexture supplies a one-dimensional texture that is white with an alpha
 * gradient. The mesh's U coordinate runs across the border's width, so the alpha varies from the
 * outer edge to the inner edge.
 */
using OGLEngine.Entities;
using OGLEngine.Math;
using OGLEngine.Mesh;

namespace OGLEngine.Advanced
{
  public class FramedCuboid : SolidModel
  {
    /// <summary>
    /// Width in texels of the gradient texture. Geometry derives its U coordinates from the same
    /// value, so both stay in step.
    /// </summary>
    private readonly int textureWidth;

    public FramedCuboid(Engine engine, int textureWidth = 2) : base(engine)
    {
      this.textureWidth = textureWidth;
    }

    public FramedCuboid(Engine engine, string name, int textureWidth = 2) : base(engine, name)
    {
      this.textureWidth = textureWidth;
    }

    public FramedCuboid InitGeometry(Vector3D size, float borderWidth)
    {
      return InitGeometry(size.X, size.Y, size.Z, borderWidth);
    }

    public FramedCuboid InitGeometry(float sizeX, float sizeY, float sizeZ, float borderWidth)
    {
      const int pixels = 16;
      byte[] texData = new byte[pixels * 4];
      for (int i = 0; i < pixels; i++)
      {
        texData[i*4  ] = texData[i*4+1] = texData[i*4+2] = 0xFF;
        texData[i*4+3] = (byte)(255 * (pixels - i - 1) / (pixels - 1));
      }

      SetData(new Geometry(sizeX, sizeY, sizeZ, borderWidth, textureWidth));
      // SolidModel draws FrontColor with back faces culled and BackColor with front faces culled,
      // so the two sides of each frame show green and red.
      FrontColor.Assign(0.0f, 1.0f, 0.0f, 1.0f);
      BackColor.Assign(1.0f, 0.0f, 0.0f, 1.0f);

      return this;
    }

    public FramedCuboid InitTexture()
    {
      return InitTexture(new OGLEngine.Math.Functions.Gradient1D(OGLEngine.Math.Functions.LinearGradient), true, false);
    }

    public FramedCuboid InitTexture(OGLEngine.Math.Functions.Gradient1D gradient, bool invertPos = false, bool invertValue = false)
    {
      // RGB are fixed at 1.0 and only the alpha channel follows the gradient. Each call builds a
      // new texture and replaces Texture.
      Texture = new GradientTexture1D(textureWidth, true).InitColorChannels(ColorChannel.RED | ColorChannel.GREEN | ColorChannel.BLUE, 1.0d).InitColorChannels(ColorChannel.ALPHA, gradient, invertPos, invertValue).SetData().Create();
      return this;
    }

    /// <summary>
    /// Mesh for one framed side, written once per direction. Vertices 0–3 are the outer corners and
    /// 4–7 the inner corners, both in the order (−,−), (+,−), (+,+), (−,+).
    /// </summary>
    private class Geometry : CubicMesh
    {
      private readonly float sizeX, sizeY, sizeZ;
      private readonly float borderWidth;
      private readonly int textureWidth;

      private void InitPosition(int pos, float x, float y, float z)
      {
        Positions[pos, 0] = x;
        Positions[pos, 1] = y;
        Positions[pos, 2] = z;
      }

      private void InitTriangle(int pos, uint v1, uint v2, uint v3)
      {
        Indices[pos*3  ] = v1;
        Indices[pos*3+1] = v2;
        Indices[pos*3+2] = v3;
      }

      /// <summary>
      /// Two triangles fill each border strip between outer and inner corners: bottom
      /// (0,1,4)(4,1,5), then right, top and left. No triangle covers the inner square, which keeps
      /// the frame open. Indices are local to one side's eight vertices.
      /// </summary>
      protected override void ComputeSingleSideIndices()
      {
        InitTriangle(0, 0, 1, 4);
        InitTriangle(1, 4, 1, 5);
        InitTriangle(2, 1, 2, 5);
        InitTriangle(3, 5, 2, 6);
        InitTriangle(4, 2, 3, 6);
        InitTriangle(5, 6, 3, 7);
        InitTriangle(6, 3, 0, 7);
        InitTriangle(7, 7, 0, 4);
      }

      /// <summary>
      /// A side's half extents in its own x/y plane come from the two sizes lying in that side, and
      /// depth from the size across it. For example, an X side of a 4×2×6 cuboid gets outer half
      /// sizes 3 and 1 and depth 2.
      /// </summary>
      protected override void ComputeSingleSideVertices(Direction dir, int offset, bool normals, bool tex)
      {
        float innerSizeX, innerSizeY;
        float outerSizeX = 0.0f, outerSizeY = 0.0f, depth = 0.0f;
        switch (dir)
        {
          case Direction.X_NEG:
          case Direction.X_POS:
            outerSizeX = sizeZ/2;
            outerSizeY = sizeY/2;
            depth      = sizeX/2;
            break;
          case Direction.Y_NEG:
          case Direction.Y_POS:
            outerSizeX = sizeX/2;
            outerSizeY = sizeZ/2;
            depth      = sizeY/2;
            break;
          case Direction.Z_NEG:
          case Direction.Z_POS:
            outerSizeX = sizeX/2;
            outerSizeY = sizeY/2;
            depth      = sizeZ/2;
            break;
        }

        // Inner corners are pulled in by borderWidth on both axes; for example, half size 3 with
        // border 0.5 gives 2.5. A border wider than the half size makes the inner value negative,
        // which mirrors the inner corners.
        innerSizeX = outerSizeX - borderWidth;
        innerSizeY = outerSizeY - borderWidth;

        InitPosition(offset  , -outerSizeX, -outerSizeY, depth);
        InitPosition(offset+1,  outerSizeX, -outerSizeY, depth);
        InitPosition(offset+2,  outerSizeX,  outerSizeY, depth);
        InitPosition(offset+3, -outerSizeX,  outerSizeY, depth);
        InitPosition(offset+4, -innerSizeX, -innerSizeY, depth);
        InitPosition(offset+5,  innerSizeX, -innerSizeY, depth);
        InitPosition(offset+6,  innerSizeX,  innerSizeY, depth);
        InitPosition(offset+7, -innerSizeX,  innerSizeY, depth);

        // Only U varies, with V always 0. Outer corners get 1/(2·textureWidth) and inner ones 1 −
        // 1/(2·textureWidth), the centres of the first and last texel. With the default width 2
        // these are 0.25 and 0.75.
        for (int i = offset; i < offset + 8; i++)
          TexCoords[i, 1] = 0.0f;
        for (int i = offset; i < offset + 4; i++)
          TexCoords[i, 0] = 1f / (textureWidth * 2);
        for (int i = offset + 4; i < offset + 8; i++)
          TexCoords[i, 0] = 1f - 1f / (textureWidth * 2);
      }

      internal Geometry(float sizeX, float sizeY, float sizeZ, float borderWidth, int textureWidth)
      {
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        this.sizeZ = sizeZ;
        this.borderWidth = borderWidth;
        this.textureWidth = textureWidth;

        // 24 and 8 match the eight triangles' 24 index slots and the eight vertices each side
        // writes. Culling is switched off because every frame is a single sheet of triangles seen
        // from both sides.
        Create(24, 8, false, true);
        CullFacing = false;
        ComputeNormals(false, false);
      }
    }
  }
}

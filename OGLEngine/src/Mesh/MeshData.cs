/*
 * Mesh container holding per-vertex position, normal and texture-coordinate arrays plus optional
 * triangle indices. Property setters check the column counts, keep VertexCount consistent across
 * arrays and drop the cached CompiledMesh. Compiled builds that cache lazily, filling absent
 * arrays with zeros and absent indices with the identity order. Unwrap expands indexed data into
 * one vertex per index, which ComputeNormals relies on to give every triangle its own flat normal.
 * Merge concatenates meshes and offsets their indices.
 */
using System;
using System.Collections.Generic;
using OGLEngine.Math;

namespace OGLEngine.Mesh
{
  public class MeshData
  {
    private uint[] indices;
    private float[,] positions;
    private float[,] normals;
    private float[,] texCoords;

    private CompiledMesh compiled;

    /// <summary>
    /// VertexCount and IndexCount are −1 while the matching arrays are unset.
    /// </summary>
    public int VertexCount { get; private set; }
    public int IndexCount { get; private set; }
    public bool AutoNormals { get; private set; }
    public bool Textured { get; private set; }
    public bool CullFacing { get; set; }

    public MeshData()
    {
      VertexCount = -1;
      IndexCount = -1;
      CullFacing = false;
    }

    private void CheckPositions()
    {
      if (Positions == null)
        throw new EngineException("No positions specified");
    }

    /// <summary>
    /// Treats each consecutive vertex triple as one triangle and copies that triangle's normal to
    /// all three rows. The copy offset is in bytes: (i+j)·3·sizeof(float). A VertexCount that is
    /// not a multiple of 3 makes the last triple read past the array and throw.
    /// </summary>
    private void ComputeFlatNormals(bool normalize)
    {
      float[] normal = new float[3];
      if (Normals == null)
        Normals = new float[VertexCount, 3];
      for (uint i = 0; i < VertexCount; i += 3)
      {
        ComputeNormal(Positions, i, out normal[0], out normal[1], out normal[2], normalize);
        for (uint j = 0; j < 3; j++)
          Buffer.BlockCopy(normal, 0, Normals, ((int)i + (int)j) * 3 * sizeof(float), 3 * sizeof(float));
      }
    }

    private static void ComputeNormal(float[,] data, uint triangle, out float nx, out float ny, out float nz, bool normalize)
    {
      ComputeNormal(data, triangle, triangle + 1, triangle + 2, out nx, out ny, out nz, normalize);
    }

    private static void ComputeNormal(float[,] data, uint p0, uint p1, uint p2, out float nx, out float ny, out float nz, bool normalize)
    {
      ComputeNormal(data[p0, 0], data[p0, 1], data[p0, 2], data[p1, 0], data[p1, 1], data[p1, 2], data[p2, 0], data[p2, 1], data[p2, 2], out nx, out ny, out nz, normalize);
    }

    /// <summary>
    /// Cross product of (p1−p0) and (p2−p0), whose direction follows the winding. For example,
    /// p0=(0,0,0), p1=(1,0,0), p2=(0,1,0) gives (0,0,1). Unnormalised, the length is twice the
    /// triangle's area.
    /// </summary>
    private static void ComputeNormal(float p0x, float p0y, float p0z, float p1x, float p1y, float p1z, float p2x, float p2y, float p2z, out float nx, out float ny, out float nz, bool normalize)
    {
      float v1x = p1x - p0x;
      float v1y = p1y - p0y;
      float v1z = p1z - p0z;
      float v2x = p2x - p0x;
      float v2y = p2y - p0y;
      float v2z = p2z - p0z;
      nx = v1y * v2z - v1z * v2y;
      ny = v1z * v2x - v1x * v2z;
      nz = v1x * v2y - v1y * v2x;
      if (!normalize)
        return;
      // A degenerate triangle has length 0, so normalising divides by zero and gives NaN
      // components.
      float l = (float)System.Math.Sqrt(nx * nx + ny * ny + nz * nz);
      nx /= l;
      ny /= l;
      nz /= l;
    }

    private void ComputeSmoothNormals(bool normalize)
    {
    }

    /// <summary>
    /// Identity index list 0..VertexCount−1, equal to drawing the vertices in stored order.
    /// </summary>
    private uint[] CreateDefaultIndices()
    {
      uint[] data = new uint[VertexCount];
      for (uint i = 0; i < VertexCount; i++)
        data[i] = i;
      return data;
    }

    /// <summary>
    /// The cache is dropped unless both values are null, even when the same reference is assigned
    /// again.
    /// </summary>
    private void ResetCompiled<T>(T oldValue, T newValue) where T : class
    {
      if (oldValue == null && newValue == null)
        return;
      compiled = null;
    }

    /// <summary>
    /// Receives the new array in its own slot. The first non-null array sets the count, and each
    /// other one must match. For example, 6 position rows with 4 texcoord rows throws. With all
    /// three null the count becomes −1.
    /// </summary>
    private void UpdateVertexCount(float[,] testPositions, float[,] testNormals, float[,] testTexCoords)
    {
      int vertexCount = -1;
      if (testPositions != null)
      {
        vertexCount = testPositions.GetLength(0);
      }
      if (testNormals != null)
      {
        if (vertexCount == -1)
          vertexCount = testNormals.GetLength(0);
        else if (testNormals.GetLength(0) != vertexCount)
          throw new EngineException("A mesh must contain the same amout of positions, normals and texture coordinates");
      }
      if (testTexCoords != null)
      {
        if (vertexCount == -1)
          vertexCount = testTexCoords.GetLength(0);
        else if (testTexCoords.GetLength(0) != vertexCount)
          throw new EngineException("A mesh must contain the same amout of positions, normals and texture coordinates");
      }
      VertexCount = vertexCount;
    }

    public CompiledMesh Compiled
    {
      get
      {
        if (compiled == null)
        {
          CheckPositions();
          // Missing normals and texcoords become zero-filled arrays, and missing indices the
          // identity order. The result is cached until a setter resets it.
          compiled = new CompiledMesh(this, Indices ?? CreateDefaultIndices(), Positions, Normals ?? new float[VertexCount, 3], TexCoords ?? new float[VertexCount,2]);
        }
        return compiled;
      }
    }

    public uint[] Indices
    {
      get
      {
        return indices;
      }
      set
      {
        ResetCompiled(Indices, value);
        indices = value;
        IndexCount = indices != null ? indices.Length : -1;
      }
    }

    public float[,] Normals
    {
      get
      {
        return normals;
      }
      set
      {
        if (value != null && value.GetLength(1) != 3)
          throw new EngineException("A normal vector must consist of 3 components");
        UpdateVertexCount(Positions, value, TexCoords);
        ResetCompiled(Normals, value);
        normals = value;
        AutoNormals = false;
      }
    }

    public float[,] Positions
    {
      get
      {
        return positions;
      }
      set
      {
        if (value != null && value.GetLength(1) != 3)
          throw new EngineException("A position must consist of 3 components");
        UpdateVertexCount(value, Normals, TexCoords);
        ResetCompiled(Positions, value);
        positions = value;
      }
    }

    public float[,] TexCoords
    {
      get
      {
        return texCoords;
      }
      set
      {
        if (value != null && value.GetLength(1) != 2)
          throw new EngineException("A texture coordinate must consist of 2 components");
        UpdateVertexCount(Positions, Normals, value);
        ResetCompiled(TexCoords, value);
        texCoords = value;
        // Textured simply tracks whether texture coordinates are present.
        Textured = value != null;
      }
    }

    public Rect3D ComputeBoundingBox()
    {
      return ComputeBoundingBox(new Rect3D());
    }

    /// <summary>
    /// Grows the rect from an inverted maximal start over every position. Throws if no positions
    /// are set.
    /// </summary>
    public Rect3D ComputeBoundingBox(Rect3D result)
    {
      CheckPositions();
      result.ToMaxRectInverted();
      for (int i = 0; i < VertexCount; i++)
        result.EnlargeTo(positions[i, 0], positions[i, 1], positions[i, 2]);
      return result;
    }

    /// <summary>
    /// Indexed meshes are unwrapped first, with identity indices kept, because ComputeFlatNormals
    /// walks vertex triples. For example, a quad of 4 vertices and 6 indices becomes 6 vertices.
    /// The flat argument is not read.
    /// </summary>
    public MeshData ComputeNormals(bool flat = false, bool normalize = false)
    {
      if (Positions == null)
        throw new NullReferenceException("No positions specified");

      if (IndexCount == -1)
      {
        ComputeFlatNormals(normalize);
      }
      else
      {
        Unwrap(true);
        ComputeFlatNormals(normalize);
      }

      AutoNormals = true;

      return this;
    }
    
    /// <summary>
    /// Arrays are references, so the copy shares them with this mesh. The last three initialisers
    /// override what the Normals and TexCoords setters derived.
    /// </summary>
    public MeshData CreateFlatCopy()
    {
      return new MeshData
      {
        Indices = Indices,
        Positions = Positions,
        Normals = Normals,
        TexCoords = TexCoords,
        AutoNormals = AutoNormals,
        Textured = Textured,
        CullFacing = CullFacing
      };
    }

    /// <summary>
    /// The first pass decides which components the result has; any mesh having indices, normals or
    /// texcoords is enough. The second pass fills gaps on flat copies only, with identity indices
    /// and zero arrays, so the input meshes are not changed.
    /// </summary>
    public static MeshData Merge(params MeshData[] meshes)
    {
      MeshData combination = new MeshData();
      MeshData[] copiedMeshes = new MeshData[meshes.Length];
      bool indexed = false;
      bool normaled = false;
      bool texed = false;
      int indexCount = 0;
      int vertexCount = 0;
      int indexPointer = 0;
      int dataPointer = 0;

      foreach (MeshData mesh in meshes)
      {
        mesh.CheckPositions();
        if (mesh.Indices != null)
          indexed = true;
        if (mesh.Normals != null)
          normaled = true;
        if (mesh.TexCoords != null)
          texed = true;
      }

      for (int i = 0; i < meshes.Length; i++)
      {
        copiedMeshes[i] = meshes[i].CreateFlatCopy();
        if (indexed && copiedMeshes[i].Indices == null)
          copiedMeshes[i].Indices = copiedMeshes[i].CreateDefaultIndices();
        if (normaled && copiedMeshes[i].Normals == null)
          copiedMeshes[i].Normals = new float[copiedMeshes[i].VertexCount, 3];
        if (texed && copiedMeshes[i].TexCoords == null)
          copiedMeshes[i].TexCoords = new float[copiedMeshes[i].VertexCount, 2];
        indexCount += copiedMeshes[i].IndexCount;
        vertexCount += copiedMeshes[i].VertexCount;
      }

      if (indexed)
        combination.Indices = new uint[indexCount];
      combination.Positions = new float[vertexCount, 3];
      if (normaled)
        combination.Normals = new float[vertexCount, 3];
      if (texed)
        combination.TexCoords = new float[vertexCount, 2];

      foreach (MeshData mesh in copiedMeshes)
      {
        if (indexed)
          for (int j = 0; j < mesh.IndexCount; j++)
            combination.Indices[indexPointer + j] = (uint)(mesh.Indices[j] + dataPointer);
        // Array.Copy treats the 2D arrays as flat row-major data, hence the offsets of
        // dataPointer·3 and dataPointer·2.
        Array.Copy(mesh.Positions, 0, combination.Positions, dataPointer * 3, mesh.VertexCount * 3);
        if (normaled)
          Array.Copy(mesh.Normals, 0, combination.Normals, dataPointer * 3, mesh.VertexCount * 3);
        if (texed)
          Array.Copy(mesh.TexCoords, 0, combination.TexCoords, dataPointer * 2, mesh.VertexCount * 2);
        indexPointer += mesh.IndexCount;
        dataPointer += mesh.VertexCount;
      }

      return combination;
    }

    public MeshData SpliceUnusedVertices()
    {
      IDictionary<uint, uint> vertexMapping = new Dictionary<uint, uint>();
      uint nextIndex = 0;
      foreach (uint index in new HashSet<uint>(Indices))
        vertexMapping.Add(index, nextIndex++);
      return this;
    }

    /// <summary>
    /// Positions are transformed as points and normals as direction vectors. The changes are made
    /// in place, so flat copies sharing these arrays see them too.
    /// </summary>
    public MeshData TransformPositions(Matrix4D transform)
    {
      if (Positions != null)
        for (int i = 0; i < VertexCount; i++)
          transform.ApplyToPoint(ref Positions[i, 0], ref Positions[i, 1], ref Positions[i, 2]);
      if (Normals != null)
        for (int i = 0; i < VertexCount; i++)
          transform.ApplyToDirVector(ref Normals[i, 0], ref Normals[i, 1], ref Normals[i, 2]);
      return this;
    }

    public MeshData TransformTexCoords(Matrix4D transform)
    {
      if (TexCoords == null)
        return this;
      // Each coordinate is passed as the point (u, v, 0, 1) so a 4×4 matrix applies. The extra two
      // values are reset every iteration because ApplyToPoint writes back through them.
      float unused1 = 0, unused2 = 1;
      for (int i = 0; i < VertexCount; i++)
      {
        unused1 = 0;
        unused2 = 1;
        transform.ApplyToPoint(ref TexCoords[i, 0], ref TexCoords[i, 1], ref unused1, ref unused2);
      }
      return this;
    }

    /// <summary>
    /// Builds new arrays with one row per index by copying row Indices[v]. Throws when no component
    /// or no indices are set.
    /// </summary>
    public MeshData Unwrap(bool keepIndices = false)
    {
      if (VertexCount == -1)
        throw new EngineException("None of the vertex components is specified");
      if (IndexCount == -1)
        throw new EngineException("No indices specified");

      bool hasPositions = Positions != null;
      bool hasNormals   = Normals   != null;
      bool hasTexCoords = TexCoords != null;

      float[,] unwrappedPositions = hasPositions ? new float[IndexCount, 3] : null;
      float[,] unwrappedNormals   = hasNormals   ? new float[IndexCount, 3] : null;
      float[,] unwrappedTexCoords = hasTexCoords ? new float[IndexCount, 2] : null;

      const int strideFloat3 = sizeof(float) * 3;
      const int strideFloat2 = sizeof(float) * 2;

      for (int v = 0; v < IndexCount; v++)
      {
        int i = (int)Indices[v];

        if (hasPositions)
          Buffer.BlockCopy(Positions, i * strideFloat3, unwrappedPositions, v * strideFloat3, strideFloat3);

        if (hasNormals)
          Buffer.BlockCopy(Normals, i * strideFloat3, unwrappedNormals, v * strideFloat3, strideFloat3);

        if (hasTexCoords)
          Buffer.BlockCopy(TexCoords, i * strideFloat2, unwrappedTexCoords, v * strideFloat2, strideFloat2);
      }

      // All arrays are cleared before the new ones are assigned, because each setter checks row
      // counts against the others. Assigning IndexCount-row positions while old VertexCount-row
      // normals remain would throw.
      Positions = null;
      Normals = null;
      TexCoords = null;

      if (hasPositions)
        Positions = unwrappedPositions;
      if (hasNormals)
        Normals = unwrappedNormals;
      if (hasTexCoords)
        TexCoords = unwrappedTexCoords;

      // The new indices are either identity over the unwrapped vertices or null.
      Indices = keepIndices ? CreateDefaultIndices() : null;

      return this;
    }
  }
}

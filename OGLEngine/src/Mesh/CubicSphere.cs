/*
 * Builds a sphere mesh from six square grids, one per cube face, and pushes every grid vertex onto
 * the unit sphere by normalizing it. The chained constructors turn face-index or flag arguments
 * into six texture rectangles. The last constructor sizes the shared Indices, Positions, Normals
 * and TexCoords arrays and then calls CreateCubeSide once per face, each writing into its own
 * slice of those arrays. Smooth meshes reuse each position as its normal, while flat meshes leave
 * Normals null and get them afterwards from ComputeNormals.
 */
using OGLEngine.Math;

namespace OGLEngine.Mesh
{
    /// <summary>
    /// A basically distorted spherical cube with a variable amount of vertices.
    /// </summary>
    public class CubicSphere : MeshData
    {
        /// <summary>
        /// Generates one side of the cube with a given subdivision count.
        /// Texture coord bounds are also separately configurable.
        /// Constructs indices at the given index offset that connect the vertices of the side grid,
        /// then computes the vertices of the side, transforms them and projects them onto the unit sphere.
        /// Texture coords can also be scaled to only use a selected area of textures
        /// </summary>
        private void CreateCubeSide(int subdivisions, float texMinS, float texMinT, float texMaxS, float texMaxT, int indexOffset, int vertexOffset, Matrix4D transform)
        {
            // One vector is reused for every vertex; Assign overwrites it each iteration, so
            // nothing carries over between vertices.
            var vertex = new Vector3D();
            int idx, vtx;

            // compute indices
            for (int i = 0; i < subdivisions; i++)
                for (int j = 0; j < subdivisions; j++)
                {
                    // Each grid cell takes six indices (two triangles); with 2 subdivisions, cell
                    // i=1, j=0 starts at indexOffset + 12.
                    idx = indexOffset + (i * subdivisions + j) * 6;

                    // Row stride is subdivisions + 1 because n cells per row need n + 1 vertices.
                    // First triangle: with n = 2 and cell (0,0), this gives 0, 3, 4.
                    Indices[idx + 0] = (uint)(vertexOffset + i * (subdivisions + 1) + j);
                    Indices[idx + 1] = (uint)(vertexOffset + (i + 1) * (subdivisions + 1) + j);
                    Indices[idx + 2] = (uint)(vertexOffset + (i + 1) * (subdivisions + 1) + (j + 1));

                    // Second triangle shares the diagonal edge: 4, 1, 0 for the same cell, keeping
                    // the same winding as the first.
                    Indices[idx + 3] = (uint)(vertexOffset + (i + 1) * (subdivisions + 1) + (j + 1));
                    Indices[idx + 4] = (uint)(vertexOffset + i * (subdivisions + 1) + (j + 1));
                    Indices[idx + 5] = (uint)(vertexOffset + i * (subdivisions + 1) + j);
                }
            
            // compute vertices
            for (int i = 0; i <= subdivisions; i++)
                for (int j = 0; j <= subdivisions; j++)
                {
                    // Same row-major layout as the index loops, so the indices above address
                    // exactly these vertices.
                    vtx = vertexOffset + i * (subdivisions + 1) + j;
                    // Grid coordinates span -n to n on a plane at z = -n; with n = 2, x takes -2,
                    // 0, 2. The scale does not matter because the point is normalized afterwards.
                    vertex.Assign(j * 2 - subdivisions, i * 2 - subdivisions, -subdivisions);
                    // Rotation first, then normalization, so the face is turned into place before
                    // being projected onto the unit sphere.
                    transform.ApplyToPoint(vertex);
                    vertex.Normalize();

                    Positions[vtx, 0] = vertex.X;
                    Positions[vtx, 1] = vertex.Y;
                    Positions[vtx, 2] = vertex.Z;

                    // On a unit sphere the outward normal equals the position; the array is null
                    // for flat meshes.
                    if (Normals != null)
                    {
                        Normals[vtx, 0] = vertex.X;
                        Normals[vtx, 1] = vertex.Y;
                        Normals[vtx, 2] = vertex.Z;
                    }

                    // Maps the grid column into the face's texture rectangle; with n = 2 and S
                    // from 0.25 to 0.5, j = 1 gives 0.375.
                    TexCoords[vtx, 0] = Functions.Map(j, 0, subdivisions, texMinS, texMaxS);
                    TexCoords[vtx, 1] = Functions.Map(i, 0, subdivisions, texMinT, texMaxT);
                }
        }
        /// <summary>
        /// Assigns texture slots 0 to 5 to the faces X-, X+, Y-, Y+, Z-, Z+ in that order, or in
        /// reverse when inverted.
        /// </summary>
        public CubicSphere(int subdivisions, bool horizontal, bool inverted, bool flat = false) :
            this(subdivisions, horizontal, inverted ? 5 : 0, inverted ? 4 : 1, inverted ? 3 : 2, inverted ? 2 : 3, inverted ? 1 : 4, inverted ? 0 : 5, flat)
        { }
        /// <summary>
        /// Horizontal uses a 6x1 grid with the slot as the column; otherwise a 1x6 grid with the
        /// slot as the row.
        /// </summary>
        public CubicSphere(int subdivisions, bool horizontal, int texXNeg, int texXPos,int texYNeg, int texYPos, int texZNeg, int texZPos, bool flat = false) :
            this(subdivisions, horizontal ? 6 : 1, horizontal ? 1 : 6, horizontal ? texXNeg : 0, horizontal ? 0 : texXNeg, horizontal ? texXPos : 0, horizontal ? 0 : texXPos, horizontal ? texYNeg : 0, horizontal ? 0 : texYNeg, horizontal ? texYPos : 0, horizontal ? 0 : texYPos, horizontal ? texZNeg : 0, horizontal ? 0 : texZNeg, horizontal ? texZPos : 0, horizontal ? 0 : texZPos, flat)
        { }
        /// <summary>
        /// Each face gets cell (U, V) of the grid; with width 6 and U = 2, S runs from 2/6 to 3/6.
        /// </summary>
        public CubicSphere(int subdivisions, int texGridWidth, int texGridHeight,
            int texXNegU, int texXNegV, int texXPosU, int texXPosV, int texYNegU, int texYNegV, 
            int texYPosU, int texYPosV, int texZNegU, int texZNegV, int texZPosU, int texZPosV, bool flat = false) :
            this(subdivisions,
                new Rect3D().Assign((float)texXNegU / (float)texGridWidth, (float)texXNegV / (float)texGridHeight, 0, (float)(texXNegU + 1) / (float)texGridWidth, (float)(texXNegV + 1) / (float)texGridHeight, 0),
                new Rect3D().Assign((float)texXPosU / (float)texGridWidth, (float)texXPosV / (float)texGridHeight, 0, (float)(texXPosU + 1) / (float)texGridWidth, (float)(texXPosV + 1) / (float)texGridHeight, 0),
                new Rect3D().Assign((float)texYNegU / (float)texGridWidth, (float)texYNegV / (float)texGridHeight, 0, (float)(texYNegU + 1) / (float)texGridWidth, (float)(texYNegV + 1) / (float)texGridHeight, 0),
                new Rect3D().Assign((float)texYPosU / (float)texGridWidth, (float)texYPosV / (float)texGridHeight, 0, (float)(texYPosU + 1) / (float)texGridWidth, (float)(texYPosV + 1) / (float)texGridHeight, 0),
                new Rect3D().Assign((float)texZNegU / (float)texGridWidth, (float)texZNegV / (float)texGridHeight, 0, (float)(texZNegU + 1) / (float)texGridWidth, (float)(texZNegV + 1) / (float)texGridHeight, 0),
                new Rect3D().Assign((float)texZPosU / (float)texGridWidth, (float)texZPosV / (float)texGridHeight, 0, (float)(texZPosU + 1) / (float)texGridWidth, (float)(texZPosV + 1) / (float)texGridHeight, 0), flat)
        { }
        /// <summary>
        /// Every face uses the whole texture.
        /// </summary>
        public CubicSphere(int subdivisions, bool flat = false) :
            this(subdivisions,
                new Rect3D().Assign(0, 0, 0, 1, 1, 0),
                new Rect3D().Assign(0, 0, 0, 1, 1, 0),
                new Rect3D().Assign(0, 0, 0, 1, 1, 0),
                new Rect3D().Assign(0, 0, 0, 1, 1, 0),
                new Rect3D().Assign(0, 0, 0, 1, 1, 0),
                new Rect3D().Assign(0, 0, 0, 1, 1, 0), flat)
        { }
        public CubicSphere(int subdivisions, Rect3D texXNeg, Rect3D texXPos, Rect3D texYNeg, Rect3D texYPos, Rect3D texZNeg, Rect3D texZPos, bool flat = false)
        {
            // calculate mesh buffer sizes
            int sideIdxCount = subdivisions * subdivisions * 6;
            // With n = 4 each side has 25 vertices and 96 indices.
            int sideVtxCount = (subdivisions + 1) * (subdivisions + 1);

            // Init vertex buffers
            Indices = new uint[6 * sideIdxCount];
            Positions = new float[6 * sideVtxCount, 3];
            Normals = flat ? null : new float[6 * sideVtxCount, 3];
            TexCoords = new float[6 * sideVtxCount, 2];
            CullFacing = true;

            // compute individual cube side meshes and rotate them to align with the normals
            CreateCubeSide(subdivisions, texZNeg.X1, texZNeg.Y1, texZNeg.X2, texZNeg.Y2, 0, 0, new Matrix4D());
            // Sides are stored as Z-, X-, Z+, X+, Y-, Y+ at slots 0 to 5, each rotated from the
            // base face at z = -n; this buffer order differs from the parameter order.
            CreateCubeSide(subdivisions, texXNeg.X1, texXNeg.Y1, texXNeg.X2, texXNeg.Y2, sideIdxCount, sideVtxCount, new Matrix4D().RotateY(90).Round());
            CreateCubeSide(subdivisions, texZPos.X1, texZPos.Y1, texZPos.X2, texZPos.Y2, 2 * sideIdxCount, 2 * sideVtxCount, new Matrix4D().RotateY(180).Round());
            CreateCubeSide(subdivisions, texXPos.X1, texXPos.Y1, texXPos.X2, texXPos.Y2, 3 * sideIdxCount, 3 * sideVtxCount, new Matrix4D().RotateY(270).Round());
            CreateCubeSide(subdivisions, texYNeg.X1, texYNeg.Y1, texYNeg.X2, texYNeg.Y2, 4 * sideIdxCount, 4 * sideVtxCount, new Matrix4D().RotateX(-90).Round());
            CreateCubeSide(subdivisions, texYPos.X1, texYPos.Y1, texYPos.X2, texYPos.Y2, 5 * sideIdxCount, 5 * sideVtxCount, new Matrix4D().RotateX(90).Round());

            // Normals were skipped during side creation because the array was null, so they are
            // filled here once all six sides exist.
            if (flat)
                ComputeNormals(true, false);
        }
    }
}

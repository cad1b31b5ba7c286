/*
 * Model that keeps its mesh as per-triangle descriptions so each triangle can be instanced and
 * drawn on its own. OnDataSet creates one description per index triple. InstanceTriangles turns
 * each into a Triangle with the given transform and the engine projection, keeping only the
 * non-null results. RenderTriangle draws one triangle from the shared index buffer by byte offset.
 */
using System.Collections.Generic;
using OGLEngine.Math;
using OGLEngine.Mesh;

namespace OGLEngine.Entities
{
	public class TransparentModel : Model
	{
		internal class TriangleDescription
		{
			internal readonly int id;
			internal readonly Vector3D p0, p1, p2, n;

			internal TriangleDescription(int id, MeshData model)
			{
				this.id = id;
				p0 = new Vector3D(model.Positions, (int) model.Indices[id * 3 + 0]);
				p1 = new Vector3D(model.Positions, (int) model.Indices[id * 3 + 1]);
				p2 = new Vector3D(model.Positions, (int) model.Indices[id * 3 + 2]);
				// With AutoNormals, the normal is read at the first vertex; otherwise it is the
				// unnormalized cross product of the two edges.
				n = model.AutoNormals ? new Vector3D(model.Normals, (int) model.Indices[id * 3 + 0]) : Vector3D.Cross(p1 - p0, p2 - p0);
			}

			internal void InstanceTriangles(TransparentModel parent, Matrix4D modelView, Matrix4D projection, LinkedList<Triangle> dst)
			{
				var t = Triangle.CreateTriangle(id, p0, p1, p2, parent, modelView, projection, parent.frontAndBack);

				if(t != null)
					dst.AddLast(t);
			}
		}

		/// <summary>
		/// A HashSet, so the order of instancing follows the set rather than triangle id.
		/// </summary>
		readonly ISet<TriangleDescription> triangles = new HashSet<TriangleDescription>();
		readonly bool frontAndBack;

		public TransparentModel(Engine engine, bool frontAndBack) : base(EntityType.MODEL_TRANSPARENT, engine)
		{
			this.frontAndBack = frontAndBack;
		}

		public TransparentModel(Engine engine, string name, bool frontAndBack) : base(EntityType.MODEL_TRANSPARENT, engine, name)
		{
			this.frontAndBack = frontAndBack;
		}

		protected override void OnDataSet(MeshData data)
		{
			// Example: 12 indices give 4 descriptions, ids 0 to 3.
			var c = mesh.IndexCount / 3;

			for(var i = 0; i < c; i++)
				triangles.Add(new TriangleDescription(i, data));
		}

		internal void InstanceTriangles(Matrix4D transform, LinkedList<Triangle> dst)
		{
			foreach(var tri in triangles)
				tri.InstanceTriangles(this, transform, Engine.Projection, dst);
		}

		internal void RenderTriangle(Triangle t, int id)
		{
			SetTexture();
			Shader.Color = FrontColor;
			Shader.ActivateTextureShader(Lighten);
			Engine.GL.BindVertexArray(mesh.Vao);
			Engine.GL.BindBuffer(Native.GLEnum.ELEMENT_ARRAY_BUFFER, mesh.Ibo);
			// Offset example: triangle 5 with UNSIGNED_SHORT indices starts 5*3*2 = 30 bytes into
			// the buffer.
			var indexSize = mesh.IboType == Native.GLEnum.UNSIGNED_BYTE ? 1 : mesh.IboType == Native.GLEnum.UNSIGNED_SHORT ? 2 : 4;
			Engine.GL.DrawElements(Native.GLEnum.TRIANGLES, 3, mesh.IboType, (System.IntPtr) (id * 3 * indexSize));
		}
	}
}

/*
 * Orders transparent triangles for back-to-front drawing. CreateTriangle projects a model triangle
 * into screen space, can drop back faces, and records a bounding circle. GetTriangleRelation
 * compares two such triangles by where they overlap in X/Y and which has the greater Z there.
 * Render draws every triangle in Behind, recursively, before the triangle itself. Pools and
 * scratch counts are kept per Engine in a static dictionary that ResetTrianglePool fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OGLEngine.Entities;

namespace OGLEngine.Math {
	internal class Triangle {
		private class EngineData {
			/// <summary>
			/// The pool's reset action clears Behind and marked, so a reused triangle starts with
			/// no ordering and can render again.
			/// </summary>
			internal readonly ObjectPool<Triangle> trianglePool = new ObjectPool<Triangle>(t => {
																						   t.Behind.Clear();
																						   t.marked = false;
																					   });
			/// <summary>
			/// Vote counts indexed by the integer value of a Relation and read back as unknown, A
			/// behind B, B behind A and no relation.
			/// </summary>
			internal readonly int[] results = new int[4];

			internal void ResetResults() {
				results[0] = results[1] = results[2] = results[3] = 0;
			}
		}

		private const float TOLERANCE = .005f;
		private static readonly IDictionary<Engine, EngineData> engineData = new Dictionary<Engine, EngineData>();
		private static readonly Vector4D v4d = new Vector4D();
		private static readonly double[] distances = new double[3];

		internal readonly ISet<Triangle> Behind = new HashSet<Triangle>();

		private int id;

		private bool marked;

		/// <summary>
		/// Centroid and radius of a circle in screen X/Y around the projected triangle, used to
		/// skip pairs that cannot overlap.
		/// </summary>
		private float mx, my;
		private TransparentModel parent;
		private readonly Vector3D p0 = new Vector3D();
		private readonly Vector3D p1 = new Vector3D();
		private readonly Vector3D p2 = new Vector3D();

		private float radius = 100.0f;
		private readonly Matrix4D transform = new Matrix4D();

		public Triangle() {
		}

		/// <summary>
		/// Intersects segments p0-p1 and q0-q1 in X/Y and compares their Z at the crossing; for
		/// (0,0)-(2,0) against (1,-1)-(1,1), det is 4 and t1 = t2 = 0.5. Near-parallel segments and
		/// crossings within TOLERANCE of an end give NO_RELATION, so shared edges and vertices cast
		/// no direction vote.
		/// </summary>
		private static Relation ComputeLineIntersection(Vector3D p0, Vector3D p1, Vector3D q0, Vector3D q1) {
			float a = p1.X - p0.X, b = p1.Y - p0.Y;
			float c = q1.X - q0.X, d = q1.Y - q0.Y;

			float det = a * d - c * b;
			if (System.Math.Abs(det) < TOLERANCE)
				return Relation.NO_RELATION;

			float m = q0.X - p0.X, n = q0.Y - p0.Y;

			float t1 = (m * d - n * c) / det;
			float t2 = (m * b - n * a) / det;

			if (t1 <= TOLERANCE || t1 >= 1f - TOLERANCE ||
				t2 <= TOLERANCE || t2 >= 1f - TOLERANCE)
				return Relation.NO_RELATION;

			float z1 = p0.Z + t1 * (p1.Z - p0.Z);
			float z2 = q0.Z + t2 * (q1.Z - q0.Z);
			if (z1 > z2)
				return Relation.A_BEHIND_B;
			if (z1 < z2)
				return Relation.B_BEHIND_A;
			return Relation.UNKNOWN;
		}

		private static double ComputeDistanceToCenter(Triangle t, Vector3D p) {
			float dx = p.X - t.mx, dy = p.Y - t.my;
			return System.Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Solves p - p0 = t1(p1 - p0) + t2(p2 - p0) in X/Y; for the triangle (0,0),(1,0),(0,1) and
		/// p at (0.25,0.25), t1 and t2 are both 0.25, so p lies inside. Points on or near an edge,
		/// and degenerate triangles, give NO_RELATION.
		/// </summary>
		private static Relation ComputePointTriangleIntersection(Triangle t, Vector3D p) {
			float ax = t.p1.X - t.p0.X, ay = t.p1.Y - t.p0.Y;
			float bx = t.p2.X - t.p0.X, by = t.p2.Y - t.p0.Y;

			float det = ax * by - ay * bx;
			if (System.Math.Abs(det) < TOLERANCE)
				return Relation.NO_RELATION;

			float cx = p.X - t.p0.X, cy = p.Y - t.p0.Y;

			float t1 = -(bx * cy - by * cx) / det;
			float t2 = (ax * cy - ay * cx) / det;

			if (t1 <= TOLERANCE || t1 >= 1f - TOLERANCE ||
				t2 <= TOLERANCE || t2 >= 1f - TOLERANCE ||
				t1 + t2 >= 1f - TOLERANCE)
				return Relation.NO_RELATION;

			// This is the plane's depth under p; the triangle is A and the point B, and the
			// greater Z counts as behind.
			float dz = (t.p0.Z + t1 * (t.p1.Z - t.p0.Z) + t2 * (t.p2.Z - t.p0.Z));
			if (dz > p.Z)
				return Relation.A_BEHIND_B;
			if (dz < p.Z)
				return Relation.B_BEHIND_A;
			return Relation.UNKNOWN;
		}

		/// <summary>
		/// Same test with the point as A and the triangle as B, so the two directions swap.
		/// </summary>
		private static Relation ComputePointTriangleIntersection(Vector3D p, Triangle t) {
			Relation r = ComputePointTriangleIntersection(t, p);
			switch (r) {
				case Relation.A_BEHIND_B:
					return Relation.B_BEHIND_A;
				case Relation.B_BEHIND_A:
					return Relation.A_BEHIND_B;
				default:
					return r;
			}
		}

		/// <summary>
		/// Applies modelView and then projection to the point with W set to 1, and reads the result
		/// back from the shared v4d before dividing by W.
		/// </summary>
		private static void TransformPoint(Vector3D srcPoint, Vector3D dstPoint, Matrix4D modelView, Matrix4D projection) {
			v4d.Assign(srcPoint);
			projection.ApplyToPoint(modelView.ApplyToPoint(v4d));
			dstPoint.X = v4d.X / v4d.W;
			dstPoint.Y = v4d.Y / v4d.W;
			dstPoint.Z = v4d.Z / v4d.W;
		}

		internal static Triangle CreateTriangle(int id, Vector3D p0m, Vector3D p1m, Vector3D p2m, TransparentModel parent, Matrix4D modelView, Matrix4D projection, bool frontAndBack) {
			// The dictionary lookup throws if ResetTrianglePool has not run for this engine.
			Triangle result = engineData[parent.Engine].trianglePool.GetObject();
			result.id = id;
			result.parent = parent;
			result.transform.Assign(modelView);

			TransformPoint(p0m, result.p0, modelView, projection);
			TransformPoint(p1m, result.p1, modelView, projection);
			TransformPoint(p2m, result.p2, modelView, projection);

			// Back faces are dropped by the sign of the screen-space cross product, keeping only
			// triangles wound counter-clockwise in X/Y.
			bool include;
			if (frontAndBack)
				include = true;
			else
				include = (result.p1.X - result.p0.X) * (result.p2.Y - result.p0.Y) - (result.p1.Y - result.p0.Y) * (result.p2.X - result.p0.X) > 0f;

			if (!include)
				return null;

			// For (0,0),(3,0),(0,3) the centroid is (1,1) and the vertex distances are about 1.41,
			// 2.24 and 2.24, so the radius is about 2.24.
			result.mx = (result.p0.X + result.p1.X + result.p2.X) / 3f;
			result.my = (result.p0.Y + result.p1.Y + result.p2.Y) / 3f;
			distances[0] = ComputeDistanceToCenter(result, result.p0);
			distances[1] = ComputeDistanceToCenter(result, result.p1);
			distances[2] = ComputeDistanceToCenter(result, result.p2);
			result.radius = (float)System.Math.Max(distances[0], System.Math.Max(distances[1], distances[2]));
			return result;
		}

		/// <summary>
		/// Returns a direction when every directional test agrees; NO_RELATION votes do not block
		/// it. Results with no direction map to NO_RELATION, and anything else is UNKNOWN.
		/// </summary>
		private static Relation GetTriangleRelation(int[] results) {
			int unknown = results[0], aBehindB = results[1], bBehindA = results[2], noRelation = results[3];
			if (aBehindB > 0 && bBehindA == 0)
				return Relation.A_BEHIND_B;
			if (bBehindA > 0 && aBehindB == 0)
				return Relation.B_BEHIND_A;
			if (aBehindB == 0 && bBehindA == 0)
				return Relation.NO_RELATION;
			return Relation.UNKNOWN;
		}

		/// <summary>
		/// Pairs whose centroids are at least the sum of the radii apart return NO_RELATION at
		/// once. Otherwise the nine edge pairs vote first, and only if they give no direction do
		/// the six vertex-in-triangle tests vote and decide.
		/// </summary>
		internal static Relation GetTriangleRelation(Engine engine, Triangle t1, Triangle t2) {
			float dx = t2.mx - t1.mx, dy = t2.my - t1.my;
			if (System.Math.Sqrt(dx * dx + dy * dy) >= t1.radius + t2.radius)
				return Relation.NO_RELATION;

			EngineData ed = engineData[engine];
			int[] results = ed.results;

			// compute line-line intersections
			ed.ResetResults();
			results[(int)ComputeLineIntersection(t1.p0, t1.p1, t2.p0, t2.p1)]++;
			results[(int)ComputeLineIntersection(t1.p0, t1.p1, t2.p1, t2.p2)]++;
			results[(int)ComputeLineIntersection(t1.p0, t1.p1, t2.p2, t2.p0)]++;
			results[(int)ComputeLineIntersection(t1.p1, t1.p2, t2.p0, t2.p1)]++;
			results[(int)ComputeLineIntersection(t1.p1, t1.p2, t2.p1, t2.p2)]++;
			results[(int)ComputeLineIntersection(t1.p1, t1.p2, t2.p2, t2.p0)]++;
			results[(int)ComputeLineIntersection(t1.p2, t1.p0, t2.p0, t2.p1)]++;
			results[(int)ComputeLineIntersection(t1.p2, t1.p0, t2.p1, t2.p2)]++;
			results[(int)ComputeLineIntersection(t1.p2, t1.p0, t2.p2, t2.p0)]++;

			Relation result = GetTriangleRelation(results);
			if (result == Relation.A_BEHIND_B || result == Relation.B_BEHIND_A)
				return result;

			// compute point-triangle intersections
			for (int i = 0; i < 4; i++)
				results[i] = 0;
			ed.ResetResults();
			results[(int)ComputePointTriangleIntersection(t1, t2.p0)]++;
			results[(int)ComputePointTriangleIntersection(t1, t2.p1)]++;
			results[(int)ComputePointTriangleIntersection(t1, t2.p2)]++;
			results[(int)ComputePointTriangleIntersection(t1.p0, t2)]++;
			results[(int)ComputePointTriangleIntersection(t1.p1, t2)]++;
			results[(int)ComputePointTriangleIntersection(t1.p2, t2)]++;
			return GetTriangleRelation(results);
		}

		/// <summary>
		/// marked keeps a triangle from being drawn twice and ends cycles among Behind sets; the
		/// triangles behind are drawn first, then the model-view matrix is set to this triangle's
		/// stored transform before the parent draws it.
		/// </summary>
		internal void Render() {
			if (marked)
				return;

			marked = true;
			foreach (Triangle t in Behind)
				t.Render();

			Shader.MatModelView.Assign(transform);
			parent.RenderTriangle(this, id);
		}

		/// <summary>
		/// Creates the engine's state on first use and resets its pool; this must run before
		/// CreateTriangle or GetTriangleRelation for that engine.
		/// </summary>
		internal static void ResetTrianglePool(Engine engine) {
			if (!engineData.ContainsKey(engine))
				engineData.Add(engine, new EngineData());
			engineData[engine].trianglePool.Reset();
		}
	}
}

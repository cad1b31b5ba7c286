/*
 * Holds an axis-aligned box as two corners, P1 and P2, that need not be ordered: Min, Max and
 * ContainsPoint sort each axis, while ClampPoint and EnlargeTo compare against X1/X2 and the like
 * as they stand. Center, Min, Max and Size return cached fields that are refilled on every read,
 * so a caller that keeps one will see it change on the next read.
 */
using System;

namespace OGLEngine.Math {
	public class Rect3D {
		private readonly Vector3D center = new Vector3D();
		private readonly Vector3D max = new Vector3D();
		private readonly Vector3D min = new Vector3D();

		public readonly Vector3D P1 = new Vector3D(), P2 = new Vector3D();
		private readonly Vector3D size = new Vector3D();

		public Rect3D() {
		}

		public float CX => (P1.X + P2.X) / 2f;
		public float CY => (P1.Y + P2.Y) / 2f;
		public float CZ => (P1.Z + P2.Z) / 2f;

		public Vector3D Center => center.Assign(CX, CY, CZ);

		public bool Defined => P1.Defined && P2.Defined;

		/// <summary>
		/// These extents are signed, so with P2 below P1 on an axis the value is negative.
		/// </summary>
		public float DX => P2.X - P1.X;
		public float DY => P2.Y - P1.Y;
		public float DZ => P2.Z - P1.Z;

		public Vector3D Max => max.Assign(MaxX, MaxY, MaxZ);
		public float MaxX => P1.X > P2.X ? P1.X : P2.X;
		public float MaxY => P1.Y > P2.Y ? P1.Y : P2.Y;
		public float MaxZ => P1.Z > P2.Z ? P1.Z : P2.Z;

		public Vector3D Min => min.Assign(MinX, MinY, MinZ);
		public float MinX => P1.X < P2.X ? P1.X : P2.X;
		public float MinY => P1.Y < P2.Y ? P1.Y : P2.Y;
		public float MinZ => P1.Z < P2.Z ? P1.Z : P2.Z;

		public Vector3D Size => size.Assign(DX, DY, DZ);

		public float X1 { get { return P1.X; } set { P1.X = value; } }
		public float X2 { get { return P2.X; } set { P2.X = value; } }
		public float Y1 { get { return P1.Y; } set { P1.Y = value; } }
		public float Y2 { get { return P2.Y; } set { P2.Y = value; } }
		public float Z1 { get { return P1.Z; } set { P1.Z = value; } }
		public float Z2 { get { return P2.Z; } set { P2.Z = value; } }

		public Rect3D Assign(Rect3D rect) {
			return Assign(rect.P1, rect.P2);
		}

		public Rect3D Assign(Vector3D p1, Vector3D p2) {
			P1.Assign(p1);
			P2.Assign(p2);
			return this;
		}

		public Rect3D Assign(float x1, float y1, float z1, float x2, float y2, float z2) {
			P1.Assign(x1, y1, z1);
			P2.Assign(x2, y2, z2);
			return this;
		}

		/// <summary>
		/// Clamps p in place and returns it; with P1 at (0,0,0) and P2 at (10,10,10), (12,-3,5)
		/// becomes (10,0,5). This yields the box only when P1 holds the lower bound on each axis.
		/// </summary>
		public Vector3D ClampPoint(Vector3D p) {
			if (p.X < X1)
				p.X = X1;
			if (p.X > X2)
				p.X = X2;
			if (p.Y < Y1)
				p.Y = Y1;
			if (p.Y > Y2)
				p.Y = Y2;
			if (p.Z < Z1)
				p.Z = Z1;
			if (p.Z > Z2)
				p.Z = Z2;
			return p;
		}

		public bool ContainsPoint(Vector3D p) {
			return ContainsPoint(p.X, p.Y, p.Z);
		}

		public bool ContainsPoint(Vector4D p) {
			return ContainsPoint(p.X, p.Y, p.Z);
		}

		/// <summary>
		/// Inclusive on every face and independent of corner order, because it uses Min and Max;
		/// NaN coordinates fail every comparison, so an undefined rect contains nothing.
		/// </summary>
		public bool ContainsPoint(float x, float y, float z) {
			return x >= MinX && x <= MaxX &&
				   y >= MinY && y <= MaxY &&
				   z >= MinZ && z <= MaxZ;
		}

		public Rect3D EnlargeTo(Vector3D p) {
			EnlargeTo(p.X, p.Y, p.Z);
			return this;
		}

		/// <summary>
		/// Moves only the corner that the coordinate lies beyond, which assumes P1 is the low
		/// corner, as ToMaxRectInverted sets up.
		/// </summary>
		public Rect3D EnlargeTo(float x, float y, float z) {
			if (x < X1)
				X1 = x;
			if (x > X2)
				X2 = x;
			if (y < Y1)
				Y1 = y;
			if (y > Y2)
				Y2 = y;
			if (z < Z1)
				Z1 = z;
			if (z > Z2)
				Z2 = z;
			return this;
		}

		public Rect3D EnlargeTo(Rect3D rect) {
			EnlargeTo(rect.P1);
			EnlargeTo(rect.P2);
			return this;
		}

		public Rect3D ToMaxRect() {
			P1.Assign(float.MinValue, float.MinValue, float.MinValue);
			P2.Assign(float.MaxValue, float.MaxValue, float.MaxValue);
			return this;
		}

		/// <summary>
		/// Starting point for bounding-box growth: EnlargeTo(1,2,3) then moves both corners onto
		/// that point, since 1 is below float.MaxValue and above float.MinValue, and a further
		/// EnlargeTo(-1,5,0) lowers X1 to -1, raises Y2 to 5 and lowers Z1 to 0.
		/// </summary>
		public Rect3D ToMaxRectInverted() {
			P1.Assign(float.MaxValue, float.MaxValue, float.MaxValue);
			P2.Assign(float.MinValue, float.MinValue, float.MinValue);
			return this;
		}

		public override string ToString() {
			return "(" + P1 + ") -> (" + P2 + ")";
		}

		public Rect3D ToUndefined() {
			P1.ToUndefined();
			P2.ToUndefined();
			return this;
		}

		public Rect3D ToZeroRect() {
			P1.Assign(0f, 0f, 0f);
			P2.Assign(0f, 0f, 0f);
			return this;
		}
	}
}

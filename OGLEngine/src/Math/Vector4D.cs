/*
 * A four-component homogeneous vector over a VectorData that defaults W to 1, so new vectors and
 * Assign from a Vector3D act as points. Like Vector3D, its instance methods change the vector in
 * place, Defined checks all four components for NaN, and equality compares the floats one by one.
 */
using System;

namespace OGLEngine.Math {
	public class Vector4D : IEquatable<object> {
		private readonly VectorData data;

		internal Vector4D(VectorData data) {
			this.data = data;
		}

		/// <summary>
		/// Separate from Vector3D.RandSeed; each ToRandom call uses the current value and then
		/// increments it.
		/// </summary>
		public static int RandSeed;

		public bool Defined => data.IsDefined(true, true, true, true);

		public float X { get { return data.X; } set { data.X = value; } }
		public float Y { get { return data.Y; } set { data.Y = value; } }
		public float Z { get { return data.Z; } set { data.Z = value; } }
		public float W { get { return data.W; } set { data.W = value; } }

		public float Mean => (data.X + data.Y + data.Z + data.W) / 4f;

		public float Length => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z + W * W);

		/// <summary>
		/// Returns a new Vector3D over the same data, so writing X, Y or Z through it changes this
		/// vector.
		/// </summary>
		public Vector3D XYZ => new Vector3D(data);

		public Vector4D() : this(0f, 0f, 0f, 1f) {
		}

		public Vector4D(float[] data) : this(data, 0) {
		}

		public Vector4D(float[] data, int offset) : this(data[offset], data[offset + 1], data[offset + 2], data[offset + 3]) {
		}

		public Vector4D(float[,] data, int index) : this(data[index, 0], data[index, 1], data[index, 2], data[index, 3]) {
		}

		public Vector4D(Vector3D v, float w = 1) : this(v.X, v.Y, v.Z, w) {
		}

		public Vector4D(float x, float y, float z, float w = 1) {
			this.data = new StaticVector(x, y, z, w);
		}

		#region operators

		public static bool operator ==(Vector4D v1, Vector4D v2) {
			return v1.X == v2.X &&
				   v1.Y == v2.Y &&
				   v1.Z == v2.Z &&
				   v1.W == v2.W;
		}

		public static bool operator !=(Vector4D v1, Vector4D v2) {
			return v1.X != v2.X ||
				   v1.Y != v2.Y ||
				   v1.Z != v2.Z ||
				   v1.W != v2.W;
		}

		#endregion operators

		#region public interface

		/// <summary>
		/// W is set to 1 rather than kept.
		/// </summary>
		public Vector4D Assign(Vector3D v) {
			return Assign(v.X, v.Y, v.Z, 1f);
		}

		public Vector4D Assign(Vector4D v) {
			return Assign(v.X, v.Y, v.Z, v.W);
		}

		public Vector4D Assign(float x, float y, float z, float w = 1) {
			X = x;
			Y = y;
			Z = z;
			W = w;
			return this;
		}

		public Vector4D Clone() {
			return new Vector4D(X, Y, Z, W);
		}

		public void CopyDataTo(float[] dst) {
			CopyDataTo(dst, 0);
		}

		public void CopyDataTo(float[] dst, int byteOffset) {
			dst[byteOffset] = X;
			dst[byteOffset + 1] = Y;
			dst[byteOffset + 2] = Z;
			dst[byteOffset + 3] = W;
		}

		public override bool Equals(object obj) {
			if (!(obj is Vector4D))
				return false;
			Vector4D v2 = (Vector4D)obj;
			return X == v2.X &&
				   Y == v2.Y &&
				   Z == v2.Z &&
				   W == v2.W;
		}

		/// <summary>
		/// Same scheme as Vector3D: summed bit patterns with -0 taken as 0, so vectors equal under
		/// Equals hash alike.
		/// </summary>
		public override int GetHashCode() {
			int hx = BitConverter.ToInt32(BitConverter.GetBytes(X == 0f ? 0f : X), 0);
			int hy = BitConverter.ToInt32(BitConverter.GetBytes(Y == 0f ? 0f : Y), 0);
			int hz = BitConverter.ToInt32(BitConverter.GetBytes(Z == 0f ? 0f : Z), 0);
			int hw = BitConverter.ToInt32(BitConverter.GetBytes(W == 0f ? 0f : W), 0);
			return hx + hy + hz + hw;
		}

		public Vector4D MultWith(float factor) {
			X *= factor;
			Y *= factor;
			Z *= factor;
			W *= factor;
			return this;
		}

		/// <summary>
		/// Unlike MultWith, W keeps its value.
		/// </summary>
		public Vector4D MultXyzWith(float factor) {
			X *= factor;
			Y *= factor;
			Z *= factor;
			return this;
		}

		/// <summary>
		/// Divides all four components, W included, by the four-component length; (0,0,0,2) becomes
		/// (0,0,0,1), and a zero vector becomes NaN.
		/// </summary>
		public Vector4D Normalize() {
			float len = Length;
			X /= len;
			Y /= len;
			Z /= len;
			W /= len;
			return this;
		}

		public Vector4D ToRandom() {
			data.ToRandom(RandSeed++);
			return this;
		}

		public override string ToString() {
			return X + "," + Y + "," + Z + "," + W;
		}

		public Vector4D ToUndefined() {
			data.ToUndefined();
			return this;
		}

		#endregion public interface
	}
}

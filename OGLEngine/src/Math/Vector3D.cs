/*
 * A three-component vector whose values live in a VectorData, either its own StaticVector or
 * storage shared with another object such as a Vector4D. Operators return new vectors, instance
 * methods change this vector and return it for chaining, and the static forms with a dst argument
 * write into dst. NaN components mark a vector as undefined.
 */
using System;

namespace OGLEngine.Math {
	public class Vector3D : IEquatable<object> {
		private readonly VectorData data;

		/// <summary>
		/// Reads and writes go through the given data, which is how Vector4D.XYZ writes into its
		/// source.
		/// </summary>
		internal Vector3D(VectorData data) {
			this.data = data;
		}

		/// <summary>
		/// Seed source for ToRandom, incremented on each call so successive calls get different but
		/// repeatable values.
		/// </summary>
		public static int RandSeed;

		/// <summary>
		/// W is ignored here; the default StaticVector stores 0 there.
		/// </summary>
		public bool Defined => data.IsDefined(true, true, true, false);

		public float X { get { return data.X; } set { data.X = value; } }
		public float Y { get { return data.Y; } set { data.Y = value; } }
		public float Z { get { return data.Z; } set { data.Z = value; } }

		public float Mean => (data.X + data.Y + data.Z) / 3f;

		public float Length => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);

		public Vector3D() : this(0f, 0f, 0f) {
		}

		public Vector3D(float[] data) : this(data, 0) {
		}

		public Vector3D(float[] data, int offset) : this(data[offset], data[offset + 1], data[offset + 2]) {
		}

		public Vector3D(float[,] data, int index) : this(data[index, 0], data[index, 1], data[index, 2]) {
		}

		public Vector3D(float x, float y, float z) {
			this.data = new StaticVector(x, y, z, 0f);
		}

		#region operators

		public static Vector3D operator -(Vector3D v) {
			return -1f * v;
		}

		public static Vector3D operator +(float c, Vector3D v) {
			return v + c;
		}

		public static Vector3D operator +(Vector3D v, float c) {
			return new Vector3D(v.X + c, v.Y + c, v.Z + c);
		}

		public static Vector3D operator +(Vector3D v1, Vector3D v2) {
			return new Vector3D(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
		}

		public static Vector3D operator -(float c, Vector3D v) {
			return new Vector3D(c - v.X, c - v.Y, c - v.Z);
		}

		public static Vector3D operator -(Vector3D v, float c) {
			return new Vector3D(v.X - c, v.Y - c, v.Z - c);
		}

		public static Vector3D operator -(Vector3D v1, Vector3D v2) {
			return new Vector3D(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
		}

		public static Vector3D operator *(float c, Vector3D v) {
			return v * c;
		}

		public static Vector3D operator *(Vector3D v, float c) {
			return new Vector3D(v.X * c, v.Y * c, v.Z * c);
		}

		public static Vector3D operator /(Vector3D v, float c) {
			return new Vector3D(v.X / c, v.Y / c, v.Z / c);
		}

		/// <summary>
		/// Compares floats component by component, so a vector with a NaN component never equals
		/// any vector, itself included, while 0 equals -0.
		/// </summary>
		public static bool operator ==(Vector3D v1, Vector3D v2) {
			return v1.X == v2.X &&
				   v1.Y == v2.Y &&
				   v1.Z == v2.Z;
		}

		public static bool operator !=(Vector3D v1, Vector3D v2) {
			return v1.X != v2.X ||
				   v1.Y != v2.Y ||
				   v1.Z != v2.Z;
		}

		#endregion operators

		#region public interface

		public Vector3D Add(float value) {
			X += value;
			Y += value;
			Z += value;
			return this;
		}

		public Vector3D Add(Vector3D v) {
			return Add(this, v, this);
		}

		public static Vector3D Add(Vector3D v1, Vector3D v2) {
			return Add(v1, v2, new Vector3D());
		}

		public static Vector3D Add(Vector3D v1, Vector3D v2, Vector3D dst) {
			dst.X = v1.X + v2.X;
			dst.Y = v1.Y + v2.Y;
			dst.Z = v1.Z + v2.Z;
			return dst;
		}

		/// <summary>
		/// Returns radians from the acos of the normalized dot product; a zero-length argument
		/// gives NaN.
		/// </summary>
		public static float Angle(Vector3D v1, Vector3D v2) {
			return (float)System.Math.Acos(Dot(v1, v2) / (v1.Length * v2.Length));
		}

		public Vector3D Assign(Vector3D v) {
			return Assign(v.X, v.Y, v.Z);
		}

		public Vector3D Assign(Vector4D v) {
			return Assign(v.X, v.Y, v.Z);
		}

		public Vector3D Assign(float x, float y, float z) {
			X = x;
			Y = y;
			Z = z;
			return this;
		}

		public Vector3D Clone() {
			return new Vector3D(X, Y, Z);
		}

		public void CopyDataTo(float[] dst) {
			CopyDataTo(dst, 0);
		}

		/// <summary>
		/// Writes the three components to dst at byteOffset, byteOffset+1 and byteOffset+2, counted
		/// in array elements.
		/// </summary>
		public void CopyDataTo(float[] dst, int byteOffset) {
			dst[byteOffset] = X;
			dst[byteOffset + 1] = Y;
			dst[byteOffset + 2] = Z;
		}

		public static Vector3D Cross(Vector3D v1, Vector3D v2) {
			return Cross(v1, v2, new Vector3D());
		}

		public static Vector3D Cross(Vector3D v1, Vector3D v2, Vector3D dst) {
			dst.X = v1.Y * v2.Z - v1.Z * v2.Y;
			dst.Y = v1.Z * v2.X - v1.X * v2.Z;
			dst.Z = v1.X * v2.Y - v1.Y * v2.X;
			return dst;
		}

		public static float Dot(Vector3D v1, Vector3D v2) {
			return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
		}

		public override bool Equals(object obj) {
			if (!(obj is Vector3D))
				return false;
			Vector3D v2 = (Vector3D)obj;
			return X == v2.X &&
				   Y == v2.Y &&
				   Z == v2.Z;
		}

		/// <summary>
		/// Adds the raw bit patterns of the components, with negative zero taken as zero; overflow
		/// wraps in the default unchecked context.
		/// </summary>
		public override int GetHashCode() {
			int hx = BitConverter.ToInt32(BitConverter.GetBytes(X == 0f ? 0f : X), 0);
			int hy = BitConverter.ToInt32(BitConverter.GetBytes(Y == 0f ? 0f : Y), 0);
			int hz = BitConverter.ToInt32(BitConverter.GetBytes(Z == 0f ? 0f : Z), 0);
			return hx + hy + hz;
		}

		/// <summary>
		/// Averages the given vectors into dst and ignores this vector; (1,0,0) and (3,2,0) give
		/// (2,1,0), and an empty list gives NaN components from 0/0.
		/// </summary>
		public Vector3D Median(Vector3D dst, params Vector3D[] v) {
			float vx = 0f, vy = 0f, vz = 0f;
			foreach (Vector3D v1 in v) {
				vx += v1.X;
				vy += v1.Y;
				vz += v1.Z;
			}
			dst.X = vx / v.Length;
			dst.Y = vy / v.Length;
			dst.Z = vz / v.Length;

			return dst;
		}

		public Vector3D MultWith(float factor) {
			X *= factor;
			Y *= factor;
			Z *= factor;
			return this;
		}

		public Vector3D Negate() {
			X = -X;
			Y = -Y;
			Z = -Z;
			return this;
		}

		/// <summary>
		/// A zero vector divides 0 by 0 and becomes NaN.
		/// </summary>
		public Vector3D Normalize() {
			float len = Length;
			X /= len;
			Y /= len;
			Z /= len;
			return this;
		}

		public Vector3D Sub(float value) {
			X -= value;
			Y -= value;
			Z -= value;
			return this;
		}

		public Vector3D Sub(Vector3D v) {
			return Sub(this, v, this);
		}

		public static Vector3D Sub(Vector3D v1, Vector3D v2) {
			return Sub(v1, v2, new Vector3D());
		}

		public static Vector3D Sub(Vector3D v1, Vector3D v2, Vector3D dst) {
			dst.X = v1.X - v2.X;
			dst.Y = v1.Y - v2.Y;
			dst.Z = v1.Z - v2.Z;
			return dst;
		}

		/// <summary>
		/// Fills the components with values in [0,1) from a Random seeded with RandSeed, which then
		/// advances.
		/// </summary>
		public Vector3D ToRandom() {
			data.ToRandom(RandSeed++);
			return this;
		}

		public override string ToString() {
			return X + "," + Y + "," + Z;
		}

		/// <summary>
		/// Setting every stored component to NaN makes Defined false.
		/// </summary>
		public Vector3D ToUndefined() {
			data.ToUndefined();
			return this;
		}

		#endregion public interface
	}
}

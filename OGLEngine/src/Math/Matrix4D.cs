using System;

namespace OGLEngine.Math {
	/// <summary>
	/// Mutable 4x4 transform for column vectors (p' = M * p), stored column-major as OpenGL takes it:
	/// element (row r, column c) is data[c * 4 + r]. The columns 1 to 3 are the basis axes, column 4 the
	/// translation (M14, M24, M34). The mutators multiply from the right (this = this * X) and return
	/// this, so Translate(p).Scale(s) scales first and then places. Angles are in degrees,
	/// counter-clockwise for a right-handed system. Every write sets Changed.
	/// </summary>
	public class Matrix4D {
		private readonly float[] data = new float[16];
		private readonly float[] temp = new float[16];

		public Matrix4D() {
			ToIdentity();
		}

		/// <summary>
		/// Takes 16 values in column-major order, as GL.GetFloat returns a matrix.
		/// </summary>
		public Matrix4D(float[] columnMajor) {
			Array.Copy(columnMajor, data, 16);
			Changed = true;
		}

		/// <summary>
		/// Set by every write; the shaders clear it once the matrix is uploaded.
		/// </summary>
		public bool Changed { get; set; }

		public float this[int row, int col] {
			get { return data[col * 4 + row]; }
			set {
				data[col * 4 + row] = value;
				Changed = true;
			}
		}

		#region elements

		public float M11 => data[0];
		public float M12 => data[4];
		public float M13 => data[8];
		public float M14 => data[12];
		public float M21 => data[1];
		public float M22 => data[5];
		public float M23 => data[9];
		public float M24 => data[13];
		public float M31 => data[2];
		public float M32 => data[6];
		public float M33 => data[10];
		public float M34 => data[14];
		public float M41 => data[3];
		public float M42 => data[7];
		public float M43 => data[11];
		public float M44 => data[15];

		/// <summary>
		/// Live views of the first three columns (the basis axes); writes go into the matrix.
		/// </summary>
		public Vector4D C1 => new Vector4D(new MatrixVector(this, false, 0));
		public Vector4D C2 => new Vector4D(new MatrixVector(this, false, 1));
		public Vector4D C3 => new Vector4D(new MatrixVector(this, false, 2));

		#endregion elements

		#region public interface

		public Matrix4D ToIdentity() {
			Array.Clear(data, 0, 16);
			data[0] = data[5] = data[10] = data[15] = 1f;
			Changed = true;
			return this;
		}

		public Matrix4D Assign(Matrix4D m) {
			Array.Copy(m.data, data, 16);
			Changed = true;
			return this;
		}

		/// <summary>
		/// this = this * m.
		/// </summary>
		public Matrix4D MultWithMatrix(Matrix4D m) {
			return MultWith(m.data);
		}

		/// <summary>
		/// Inverts in place. A singular matrix is left as it is.
		/// </summary>
		public Matrix4D Invert() {
			float[] m = data;
			float[] inv = temp;
			inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
			inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
			inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
			inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
			inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
			inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
			inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
			inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
			inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
			inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
			inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
			inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
			inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
			inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
			inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
			inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];

			float det = m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
			if (det == 0f)
				return this;
			for (int i = 0; i < 16; i++)
				data[i] = inv[i] / det;
			Changed = true;
			return this;
		}

		public Matrix4D Translate(Vector3D v) {
			return Translate(v.X, v.Y, v.Z);
		}

		public Matrix4D Translate(float x, float y, float z) {
			for (int r = 0; r < 4; r++)
				data[12 + r] += data[r] * x + data[4 + r] * y + data[8 + r] * z;
			Changed = true;
			return this;
		}

		public Matrix4D Scale(float s) {
			return Scale(s, s, s);
		}

		public Matrix4D Scale(float x, float y, float z) {
			for (int r = 0; r < 4; r++) {
				data[r] *= x;
				data[4 + r] *= y;
				data[8 + r] *= z;
			}
			Changed = true;
			return this;
		}

		public Matrix4D RotateX(float degrees) {
			return RotateAxes(1, 2, degrees);
		}

		public Matrix4D RotateY(float degrees) {
			return RotateAxes(2, 0, degrees);
		}

		public Matrix4D RotateZ(float degrees) {
			return RotateAxes(0, 1, degrees);
		}

		/// <summary>
		/// Snaps elements within 1e-5 of an integer to it (cos 90 is about 6e-8 in float), so that
		/// rotated faces meet exactly.
		/// </summary>
		public Matrix4D Round() {
			for (int i = 0; i < 16; i++) {
				float rounded = (float)System.Math.Round(data[i]);
				if (System.Math.Abs(data[i] - rounded) < 1e-5f)
					data[i] = rounded;
			}
			Changed = true;
			return this;
		}

		/// <summary>
		/// Multiplies a perspective frustum in, centred on the view axis, whose near plane is width
		/// by height at the distance near.
		/// </summary>
		public Matrix4D ProjectPerspective(float width, float height, float near, float far) {
			Array.Clear(temp, 0, 16);
			temp[0] = 2f * near / width;
			temp[5] = 2f * near / height;
			temp[10] = -(far + near) / (far - near);
			temp[11] = -1f;
			temp[14] = -2f * far * near / (far - near);
			return MultWith(temp);
		}

		/// <summary>
		/// Transforms the point (x, y, z, 1) and drops w.
		/// </summary>
		public void ApplyToPoint(ref float x, ref float y, ref float z) {
			float w = 1f;
			ApplyToPoint(ref x, ref y, ref z, ref w);
		}

		public void ApplyToPoint(ref float x, ref float y, ref float z, ref float w) {
			float rx = data[0] * x + data[4] * y + data[8] * z + data[12] * w;
			float ry = data[1] * x + data[5] * y + data[9] * z + data[13] * w;
			float rz = data[2] * x + data[6] * y + data[10] * z + data[14] * w;
			float rw = data[3] * x + data[7] * y + data[11] * z + data[15] * w;
			x = rx;
			y = ry;
			z = rz;
			w = rw;
		}

		/// <summary>
		/// Changes v in place and returns it.
		/// </summary>
		public Vector3D ApplyToPoint(Vector3D v) {
			float x = v.X, y = v.Y, z = v.Z;
			ApplyToPoint(ref x, ref y, ref z);
			v.X = x;
			v.Y = y;
			v.Z = z;
			return v;
		}

		/// <summary>
		/// Changes v in place and returns it.
		/// </summary>
		public Vector4D ApplyToPoint(Vector4D v) {
			float x = v.X, y = v.Y, z = v.Z, w = v.W;
			ApplyToPoint(ref x, ref y, ref z, ref w);
			v.X = x;
			v.Y = y;
			v.Z = z;
			v.W = w;
			return v;
		}

		/// <summary>
		/// Transforms a direction or normal with the normal matrix (see CopyNmDataTo): no translation,
		/// and under a non-uniform scale a normal stays perpendicular to its surface. The result is
		/// not renormalized.
		/// </summary>
		public void ApplyToDirVector(ref float x, ref float y, ref float z) {
			float[] n = temp;
			CopyNmDataTo(n);
			float rx = n[0] * x + n[3] * y + n[6] * z;
			float ry = n[1] * x + n[4] * y + n[7] * z;
			float rz = n[2] * x + n[5] * y + n[8] * z;
			x = rx;
			y = ry;
			z = rz;
		}

		/// <summary>
		/// Changes v in place and returns it.
		/// </summary>
		public Vector3D ApplyToDirVector(Vector3D v) {
			float x = v.X, y = v.Y, z = v.Z;
			ApplyToDirVector(ref x, ref y, ref z);
			v.X = x;
			v.Y = y;
			v.Z = z;
			return v;
		}

		/// <summary>
		/// Replaces the box by the axis-aligned box around its eight transformed corners and returns
		/// it. An empty (inverted) box stays as it is.
		/// </summary>
		public Rect3D ApplyToRect(Rect3D rect) {
			if (rect.X1 > rect.X2 || rect.Y1 > rect.Y2 || rect.Z1 > rect.Z2)
				return rect;
			float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
			float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
			for (int i = 0; i < 8; i++) {
				float x = (i & 1) == 0 ? rect.X1 : rect.X2;
				float y = (i & 2) == 0 ? rect.Y1 : rect.Y2;
				float z = (i & 4) == 0 ? rect.Z1 : rect.Z2;
				ApplyToPoint(ref x, ref y, ref z);
				minX = System.Math.Min(minX, x);
				minY = System.Math.Min(minY, y);
				minZ = System.Math.Min(minZ, z);
				maxX = System.Math.Max(maxX, x);
				maxY = System.Math.Max(maxY, y);
				maxZ = System.Math.Max(maxZ, z);
			}
			return rect.Assign(minX, minY, minZ, maxX, maxY, maxZ);
		}

		/// <summary>
		/// Copies the 16 elements in column-major order.
		/// </summary>
		public void CopyDataTo(float[] dst) {
			Array.Copy(data, dst, 16);
		}

		/// <summary>
		/// Writes the normal matrix, the inverse transpose of the upper 3x3, in column-major order.
		/// A singular 3x3 is copied as it is.
		/// </summary>
		public void CopyNmDataTo(float[] dst) {
			float a = data[0], b = data[4], c = data[8];
			float d = data[1], e = data[5], f = data[9];
			float g = data[2], h = data[6], i = data[10];
			// Cofactors; the inverse transpose is the cofactor matrix divided by the determinant.
			float c11 = e * i - f * h, c12 = -(d * i - f * g), c13 = d * h - e * g;
			float c21 = -(b * i - c * h), c22 = a * i - c * g, c23 = -(a * h - b * g);
			float c31 = b * f - c * e, c32 = -(a * f - c * d), c33 = a * e - b * d;
			float det = a * c11 + b * c12 + c * c13;
			if (det == 0f) {
				dst[0] = a; dst[1] = d; dst[2] = g;
				dst[3] = b; dst[4] = e; dst[5] = h;
				dst[6] = c; dst[7] = f; dst[8] = i;
				return;
			}
			dst[0] = c11 / det; dst[1] = c21 / det; dst[2] = c31 / det;
			dst[3] = c12 / det; dst[4] = c22 / det; dst[5] = c32 / det;
			dst[6] = c13 / det; dst[7] = c23 / det; dst[8] = c33 / det;
		}

		#endregion public interface

		#region private functions

		/// <summary>
		/// this = this * R, where R turns axis a towards axis b by the angle.
		/// </summary>
		private Matrix4D RotateAxes(int a, int b, float degrees) {
			double rad = degrees * System.Math.PI / 180.0;
			float cos = (float)System.Math.Cos(rad);
			float sin = (float)System.Math.Sin(rad);
			for (int r = 0; r < 4; r++) {
				float ca = data[a * 4 + r];
				float cb = data[b * 4 + r];
				data[a * 4 + r] = ca * cos + cb * sin;
				data[b * 4 + r] = cb * cos - ca * sin;
			}
			Changed = true;
			return this;
		}

		/// <summary>
		/// this = this * m, m given column-major.
		/// </summary>
		private Matrix4D MultWith(float[] m) {
			float[] result = new float[16];
			for (int c = 0; c < 4; c++)
				for (int r = 0; r < 4; r++)
					result[c * 4 + r] = data[r] * m[c * 4] + data[4 + r] * m[c * 4 + 1] + data[8 + r] * m[c * 4 + 2] + data[12 + r] * m[c * 4 + 3];
			Array.Copy(result, data, 16);
			Changed = true;
			return this;
		}

		#endregion private functions
	}
}

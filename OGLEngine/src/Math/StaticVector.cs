/*
 * Backs a vector with its own four-element float array, holding X through W at indices 0 to 3 as
 * given to the constructor.
 */
namespace OGLEngine.Math {
	internal class StaticVector : VectorData {
		private readonly float[] data = new float[4];

		internal StaticVector(float x, float y, float z, float w) {
			data[0] = x;
			data[1] = y;
			data[2] = z;
			data[3] = w;
		}

		internal override float X { get { return data[0]; } set { data[0] = value; } }
		internal override float Y { get { return data[1]; } set { data[1] = value; } }
		internal override float Z { get { return data[2]; } set { data[2] = value; } }
		internal override float W { get { return data[3]; } set { data[3] = value; } }
	}
}

/*
 * Abstract storage for vector components. Subclasses supply X to W, and the shared helpers use NaN
 * as the undefined marker and fill components from a seeded Random.
 */
using System;

namespace OGLEngine.Math {
	internal abstract class VectorData {

		/// <summary>
		/// Checks only the flagged components; a NaN among them makes the result false.
		/// </summary>
		internal bool IsDefined(bool checkX, bool checkY, bool checkZ, bool checkW) {
			bool undefined = (checkX && float.IsNaN(X)) || (checkY && float.IsNaN(Y)) || (checkZ && float.IsNaN(Z)) || (checkW && float.IsNaN(W));
			return !undefined;
		}

		internal void ToRandom(int seed) {
			Random rnd = new Random(seed);
			X = (float)rnd.NextDouble();
			Y = (float)rnd.NextDouble();
			Z = (float)rnd.NextDouble();
			W = (float)rnd.NextDouble();
		}

		internal void ToUndefined() {
			X = float.NaN;
			Y = float.NaN;
			Z = float.NaN;
			W = float.NaN;
		}

		internal abstract float X { get; set; }
		internal abstract float Y { get; set; }
		internal abstract float Z { get; set; }
		internal abstract float W { get; set; }
	}
}

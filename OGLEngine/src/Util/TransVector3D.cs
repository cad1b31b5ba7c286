/*
 * A Vector3D whose components are driven by a TransitionArray. Changes do not flow on their own:
 * setting X, Y and Z and then calling AssignVectorToTransition starts the animation, and each call
 * to AssignTransitionToVector pulls the current animated values, cast to float, back into the
 * vector.
 */
using System;
using OGLEngine.Math;
using static OGLEngine.Math.Functions;

namespace OGLEngine.Util
{
	public class TransVector3D : Vector3D, IDisposable
	{
		private readonly TransitionArray transition;

		public TransVector3D(Engine engine, double duration, Vector3D initValue, bool separate = false, Gradient1D gradient = null)
		{
			transition = new TransitionArray(engine, duration, separate, gradient, initValue.X, initValue.Y, initValue.Z);
			
			// This fills X, Y and Z with the starting values.
			AssignTransitionToVector();
		}
		
		public void Abort()
		{
			transition.Abort();
		}
			
		/// <summary>
		/// This must be called each frame to see progress; otherwise the vector keeps its last
		/// pulled values.
		/// </summary>
		public TransVector3D AssignTransitionToVector()
		{
			Assign((float) transition[0], (float) transition[1], (float) transition[2]);
			return this;
		}

		public TransVector3D AssignVectorToTransition()
		{
			transition[0] = X;
			transition[1] = Y;
			transition[2] = Z;
			return this;
		}
		
		public void CompleteInstantly()
		{
			transition.CompleteInstantly();
		}
		
		public void Dispose()
		{
			transition.Dispose();
		}
	}
}

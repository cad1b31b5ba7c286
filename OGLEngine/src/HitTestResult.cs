/*
 * Result of Engine.PerformHitTest: the hit model or null, the first three floats read from the
 * pixel, and a Path that is null when nothing was hit.
 */
using System.Collections.Generic;
using OGLEngine.Entities;
using OGLEngine.Math;

namespace OGLEngine
{
	public class HitTestResult
	{
		public readonly Model Model;
		public readonly Vector3D Point;
		public readonly List<Entity> Path;

		internal HitTestResult(Model model, Vector3D point, List<Entity> path)
		{
			Model = model;
			Point = point;
			Path = path;
		}
	}
}

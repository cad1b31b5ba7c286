/*
 * Point light entity with a position, range and attenuation. The short constructors use the
 * origin, white, range 1 and attenuation 2.
 */
using OGLEngine.Math;

namespace OGLEngine.Entities
{
	public class PointLight : Light
	{
		public readonly Vector3D Position = new Vector3D();
		public float Range, Attenuation;

		public PointLight(Engine engine) : this(engine, new Vector3D(0.0f, 0.0f, 0.0f), new Vector3D(1.0f, 1.0f, 1.0f), 1.0f, 2.0f) { }
		public PointLight(Engine engine, string name) : this(engine, name, new Vector3D(0.0f, 0.0f, 0.0f), new Vector3D(1.0f, 1.0f, 1.0f), 1.0f, 2.0f) { }

		public PointLight(Engine engine, Vector3D position, Vector3D color, float range, float attenuation = 2.0f) : base(EntityType.LIGHT_POINT, engine, color)
		{
			Position.Assign(position);
			Range = range;
			Attenuation = attenuation;
		}

		public PointLight(Engine engine, string name, Vector3D position, Vector3D color, float range, float attenuation = 2.0f) : base(EntityType.LIGHT_POINT, engine, name, color)
		{
			Position.Assign(position);
			Range = range;
			Attenuation = attenuation;
		}
	}
}

/*
 * Light types. Light stores the colour in FrontColor, DirectionalLight adds a direction, and
 * AmbientLight and ParallelLight only fix the EntityType that Engine uses to collect lights.
 */
using OGLEngine.Math;

namespace OGLEngine.Entities
{
	public class Light : Entity
	{
		protected Light(EntityType type, Engine engine, Vector3D color) : base(type, engine)
		{
			FrontColor.Assign(color);
		}

		protected Light(EntityType type, Engine engine, string name, Vector3D color) : base(type, engine, name)
		{
			FrontColor.Assign(color);
		}
	}

	public class DirectionalLight : Light
	{
		public readonly Vector3D Direction = new Vector3D();

		/// <summary>
		/// Protected, so only subclasses choose the light's EntityType.
		/// </summary>
		protected DirectionalLight(EntityType type, Engine engine, Vector3D direction, Vector3D color) : base(type, engine, color)
		{
			Direction.Assign(direction);
		}

		protected DirectionalLight(EntityType type, Engine engine, string name, Vector3D direction, Vector3D color) : base(type, engine, name, color)
		{
			Direction.Assign(direction);
		}
	}

	public class AmbientLight : DirectionalLight
	{
		/// <summary>
		/// Without arguments, the direction is (0,1,0) and the colour is white.
		/// </summary>
		public AmbientLight(Engine engine) : base(EntityType.LIGHT_AMBIENT, engine, new Vector3D(0.0f, 1.0f, 0.0f), new Vector3D(1.0f, 1.0f, 1.0f)) { }
		public AmbientLight(Engine engine, string name) : base(EntityType.LIGHT_AMBIENT, engine, name, new Vector3D(0.0f, 1.0f, 0.0f), new Vector3D(1.0f, 1.0f, 1.0f)) { }
		public AmbientLight(Engine engine, Vector3D direction, Vector3D color) : base(EntityType.LIGHT_AMBIENT, engine, direction, color) { }
		public AmbientLight(Engine engine, string name, Vector3D direction, Vector3D color) : base(EntityType.LIGHT_AMBIENT, engine, name, direction, color) { }
	}

	public class ParallelLight : DirectionalLight
	{
		public ParallelLight(Engine engine) : base(EntityType.LIGHT_PARALLEL, engine, new Vector3D(0.0f, 1.0f, 0.0f), new Vector3D(1.0f, 1.0f, 1.0f)) { }
		public ParallelLight(Engine engine, string name) : base(EntityType.LIGHT_PARALLEL, engine, name, new Vector3D(0.0f, 1.0f, 0.0f), new Vector3D(1.0f, 1.0f, 1.0f)) { }
		public ParallelLight(Engine engine, Vector3D direction, Vector3D color) : base(EntityType.LIGHT_PARALLEL, engine, direction, color) { }
		public ParallelLight(Engine engine, string name, Vector3D direction, Vector3D color) : base(EntityType.LIGHT_PARALLEL, engine, name, direction, color) { }
	}
}

/*
 * Entity that stretches its mesh between P1 and P2. Each Update rebuilds Transform: it translates
 * so the bounding box's bottom centre lands at P1, builds axes with Y along P1 to P2, and scales Y
 * so the box height matches the distance. The caller's Scaler turns that distance into the X and Z
 * scale, defaulting to 1.
 */
using OGLEngine.Math;

namespace OGLEngine.Entities
{
	public class Connector : Entity
	{
		public delegate float Scaler(float logicHeight);

		/// <summary>
		/// n is a random unit vector used only as the reference direction for the cross product
		/// that yields the X axis.
		/// </summary>
		readonly Vector3D
			logicX,
			logicY,
			logicZ,
			n = new Vector3D().ToRandom().Normalize(),
			delta = new Vector3D();

		readonly Scaler scaler;

		public readonly Vector3D
			P1 = new Vector3D(),
			P2 = new Vector3D();

		public Connector(Engine engine) : this(engine, x => 1.0f) { }

		public Connector(Engine engine, Scaler scaler) : base(EntityType.NONE, engine)
		{
			logicX = Transform.C1.XYZ;
			logicY = Transform.C2.XYZ;
			logicZ = Transform.C3.XYZ;
			this.scaler = scaler;
		}

		public Connector(Engine engine, string name) : this(engine, name, x => 1.0f) { }

		public Connector(Engine engine, string name, Scaler scaler) : base(EntityType.NONE, engine, name)
		{
			logicX = Transform.C1.XYZ;
			logicY = Transform.C2.XYZ;
			logicZ = Transform.C3.XYZ;
			this.scaler = scaler;
		}

		internal override void Update()
		{
			Vector3D.Sub(P2, P1, delta);

			var bb = BoundingBox;
			float len = delta.Length, sxz = scaler(len);

			Transform.ToIdentity();
			Transform.Translate(P1.X - bb.CX, P1.Y - bb.Y1, P1.Z - bb.CZ);

			logicY.Assign(delta).Normalize();
			Vector3D.Cross(logicY, n, logicX).Normalize();
			Vector3D.Cross(logicX, logicY, logicZ).Normalize();

			// Example: a box height DY of 2 and points 6 apart give a Y scale of 3.
			Transform.Scale(sxz, len / bb.DY, sxz);
		}
	}
}

// Stand-in for the Unity engine (not Unity's code): Rigidbody (velocity, forces and gravity by simple integration each physics step) and ForceMode.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	/// <summary>
	/// Force-mode torque is divided by mass in this stub, but Unity divides it by the body's
	/// inertia tensor, so spin rates differ.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public float maxAngularVelocity = 7f;

		// Accelerations gathered from Force / Acceleration calls until the next step.
		Vector3 pendingAcceleration;
		Vector3 pendingAngularAcceleration;

		float SafeMass
		{
			get { return mass > 1e-7f ? mass : 1e-7f; }
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
				return;
			switch (mode)
			{
				case ForceMode.Force:
					pendingAcceleration += force / SafeMass;
					break;
				case ForceMode.Acceleration:
					pendingAcceleration += force;
					break;
				case ForceMode.Impulse:
					velocity += force / SafeMass;
					break;
				case ForceMode.VelocityChange:
					velocity += force;
					break;
			}
		}

		public void AddTorque(float x, float y, float z)
		{
			AddTorque(new Vector3(x, y, z), ForceMode.Force);
		}

		public void AddTorque(float x, float y, float z, ForceMode mode)
		{
			AddTorque(new Vector3(x, y, z), mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic)
				return;
			switch (mode)
			{
				case ForceMode.Force:
					pendingAngularAcceleration += torque / SafeMass;
					break;
				case ForceMode.Acceleration:
					pendingAngularAcceleration += torque;
					break;
				case ForceMode.Impulse:
					angularVelocity += torque / SafeMass;
					break;
				case ForceMode.VelocityChange:
					angularVelocity += torque;
					break;
			}
			angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
		}

		// One physics step of dt seconds: gravity and gathered forces change the velocity, drag slows it, the body moves.
		internal void Step(float dt)
		{
			Vector3 acceleration = pendingAcceleration;
			Vector3 angularAcceleration = pendingAngularAcceleration;
			pendingAcceleration = Vector3.zero;
			pendingAngularAcceleration = Vector3.zero;
			if (isKinematic)
				return;
			if (useGravity)
				acceleration += Physics.gravity;
			velocity += acceleration * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			// The body moves with no collision test, unlike Unity, where colliders stop it.
			transform.position = transform.position + velocity * dt;

			if (freezeRotation)
			{
				angularVelocity = Vector3.zero;
				return;
			}
			angularVelocity += angularAcceleration * dt;
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
			float speed = angularVelocity.magnitude;
			if (speed > 1e-6f)
				transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
		}
	}
}

// Stand-in for Unity's Rigidbody: velocity integration and kinematic wheel driving, stepped by Physics.Simulate; no gravity.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; } // radians per second
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 centerOfMass { get; set; }
		public bool isKinematic { get; set; }

		Vector3 force, impulse;

		// Applied at the next physics step: Force as dv = F/m*dt, Impulse as dv = F/m.
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Impulse)
				impulse += f;
			else
				force += f;
		}

		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }

		public Vector3 GetPointVelocity(Vector3 p)
		{
			return velocity + Vector3.Cross(angularVelocity, p - transform.TransformPoint(centerOfMass));
		}

		internal void Step(float dt, List<WheelCollider> wheels)
		{
			if (isKinematic)
			{
				force = impulse = Vector3.zero;
				SetRpm(wheels);
				return;
			}
			float m = mass > 0f ? mass : 1f;
			velocity = (velocity + (impulse + force * dt) / m) * Mathf.Clamp01(1f - drag * dt);
			force = impulse = Vector3.zero;
			Transform t = transform;
			if (wheels != null)
				Drive(dt, m, wheels);
			else if (angularVelocity.sqrMagnitude > 0f)
			{
				angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
				t.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * t.rotation;
			}
			t.position += velocity * dt;
			SetRpm(wheels);
		}

		// Grounded wheels push (motorTorque/radius) and brake (brakeTorque/radius, never reversing; a locked wheel slides,
		// so no harder than its share of the car's weight grips at 1 g) along the heading;
		// grounded front wheels (largest z along the heading) turn it by speed*tan(steer)/wheelbase; velocity keeps
		// only its forward component, so height is kept.
		void Drive(float dt, float m, List<WheelCollider> wheels)
		{
			Transform t = transform;
			Vector3 fwd = t.forward, pos = t.position;
			float speed = Vector3.Dot(velocity, fwd), push = 0f, brake = 0f, front = float.MinValue, rear = float.MaxValue;
			foreach (WheelCollider w in wheels)
			{
				float z = Vector3.Dot(w.transform.position - pos, fwd);
				front = Mathf.Max(front, z);
				rear = Mathf.Min(rear, z);
				if (w.isGrounded && w.radius > 0f)
				{
					push += w.motorTorque / w.radius;
					brake += Mathf.Min(Mathf.Abs(w.brakeTorque) / w.radius, m * 9.81f / wheels.Count);
				}
			}
			speed += push / m * dt;
			float db = brake / m * dt;
			speed = speed > 0f ? Mathf.Max(0f, speed - db) : Mathf.Min(0f, speed + db);

			float steer = 0f;
			int n = 0;
			foreach (WheelCollider w in wheels)
				if (w.isGrounded && front - Vector3.Dot(w.transform.position - pos, fwd) < 0.01f)
				{
					steer += w.steerAngle;
					n++;
				}
			float yaw = 0f;
			if (n > 0 && front - rear > 0.01f)
				yaw = speed * Mathf.Tan(Mathf.Clamp(steer / n, -80f, 80f) * Mathf.Deg2Rad) / (front - rear);
			Vector3 up = t.up;
			angularVelocity = up * yaw;
			t.rotation = Quaternion.AngleAxis(yaw * dt * Mathf.Rad2Deg, up) * t.rotation;
			velocity = t.forward * speed;
		}

		void SetRpm(List<WheelCollider> wheels)
		{
			if (wheels == null)
				return;
			foreach (WheelCollider w in wheels)
				w.rpm = w.radius > 0f ? Vector3.Dot(velocity, w.transform.forward) / (2f * Mathf.PI * w.radius) * 60f : 0f;
		}

		// Contact response: loses the velocity into the surface (n points out of it) and moves out by depth.
		internal void Block(Vector3 n, float depth)
		{
			float vn = Vector3.Dot(velocity, n);
			if (vn < 0f)
				velocity -= n * vn;
			if (depth > 0f)
				transform.position += n * depth;
		}
	}
}

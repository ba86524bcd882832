// Stand-in of the engine's 2D physics (Rigidbody2D, the Collider2D and Joint2D kinds, Physics2D,
// PhysicsMaterial2D, Collision2D): not the engine. Plain holders of what the game sets; nothing is
// simulated: forces are inputs of a simulation step that never runs, so they change nothing;
// nothing collides; overlaps hit nothing. A body's position and rotation are those of its transform.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] Vector2 m_Velocity;
        [SerializeField] float m_AngularVelocity;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseAutoMass;
        [SerializeField] RigidbodyConstraints2D m_Constraints;
        [SerializeField] CollisionDetectionMode2D m_CollisionDetection;
        [SerializeField] float m_Rotation;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

        public float mass { get { return m_Mass; } set { m_Mass = value; } }

        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        /// <summary>
        /// Mass stays at what was set even when useAutoMass is on. The engine would compute it from
        /// the density and area of the attached colliders.
        /// </summary>
        public bool useAutoMass { get { return m_UseAutoMass; } set { m_UseAutoMass = value; } }

        public RigidbodyConstraints2D constraints { get { return m_Constraints; } set { m_Constraints = value; } }

        public CollisionDetectionMode2D collisionDetectionMode { get { return m_CollisionDetection; } set { m_CollisionDetection = value; } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // Degrees, not wrapped (as in the engine); follows the transform when something else turned it.
        public float rotation
        {
            get
            {
                if (Quaternion.Euler(0f, 0f, m_Rotation) != transform.rotation)
                {
                    float z = transform.eulerAngles.z;
                    m_Rotation = z > 180f ? z - 360f : z;
                }
                return m_Rotation;
            }
            set
            {
                m_Rotation = value;
                transform.rotation = Quaternion.Euler(0f, 0f, value);
            }
        }

        /// <summary>
        /// The angle is set at once here. The engine applies MoveRotation during the next physics
        /// step.
        /// </summary>
        public void MoveRotation(float angle) { rotation = angle; }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode) { }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode) { }

        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }

        public void AddTorque(float torque, ForceMode2D mode) { }
    }

    public sealed class PhysicsMaterial2D : Object
    {
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] PhysicsMaterial2D m_Material;
        [SerializeField] float m_Density = 1f;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        public PhysicsMaterial2D sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        public float density { get { return m_Density; } set { m_Density = value; } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
    }

    public sealed class PolygonCollider2D : Collider2D { }

    // The 3D collider: only its type is used.
    public class Collider : Component { }

    public struct JointSuspension2D
    {
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
        public float angle { get; set; }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedRigidBody;

        public Rigidbody2D connectedBody { get { return m_ConnectedRigidBody; } set { m_ConnectedRigidBody = value; } }
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 m_Anchor;
        [SerializeField] Vector2 m_ConnectedAnchor;

        public Vector2 anchor { get { return m_Anchor; } set { m_Anchor = value; } }

        public Vector2 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
    }

    public sealed class WheelJoint2D : AnchoredJoint2D
    {
        [SerializeField] JointSuspension2D m_Suspension = new JointSuspension2D { dampingRatio = 0.7f, frequency = 2f, angle = 90f };

        public JointSuspension2D suspension { get { return m_Suspension; } set { m_Suspension = value; } }
    }

    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        [SerializeField] JointAngleLimits2D m_AngleLimits = new JointAngleLimits2D { min = 0f, max = 359f };
        [SerializeField] bool m_UseLimits;
        [SerializeField] float m_ReferenceAngle;

        public JointAngleLimits2D limits { get { return m_AngleLimits; } set { m_AngleLimits = value; } }

        public bool useLimits { get { return m_UseLimits; } set { m_UseLimits = value; } }

        /// <summary>
        /// This is always the serialized value, zero by default. The engine computes it from the
        /// angle between the bodies when the joint is made.
        /// </summary>
        public float referenceAngle { get { return m_ReferenceAngle; } }
    }

    // What a collision callback is handed (the other collider and body); nothing collides here, so none is made.
    public class Collision2D
    {
        internal Collider2D colliderValue;
        internal Rigidbody2D rigidbodyValue;

        public Collider2D collider { get { return colliderValue; } }
        public Rigidbody2D rigidbody { get { return rigidbodyValue; } }
        public GameObject gameObject { get { return rigidbodyValue != null ? rigidbodyValue.gameObject : colliderValue != null ? colliderValue.gameObject : null; } }
        public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // Nothing collides, so there is nothing to ignore.
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { }

        // The default mask is every layer but Ignore Raycast.
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = ~4) { return new Collider2D[0]; }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask) { return new Collider2D[0]; }
    }
}

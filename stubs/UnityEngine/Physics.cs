// Stand-in for the Unity engine's physics, plainly: bodies of mass 1 that take forces and move by
// their velocity and gravity each fixed step. No collision detection: the host sends contacts
// (Engine.Touch).
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// This stub has only these two modes; Unity's Impulse and VelocityChange modes are absent.
    /// </summary>
    public enum ForceMode
    {
        Force,
        Acceleration
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy).ToList())
            {
                go.GetComponent<Rigidbody>()?.Move(dt);
                go.GetComponent<Rigidbody2D>()?.Move(dt);
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        private Vector3 speed;
        private Vector3 force;
        private bool sleeping;

        public Vector3 velocity
        {
            get => speed;
            set
            {
                speed = value;
                sleeping = false;
            }
        }

        /// <summary>Acts over the next fixed step; Force is divided by the mass, Acceleration is not.</summary>
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            force += mode == ForceMode.Force ? f / mass : f;
        }

        public void Sleep()
        {
            Stop();
            sleeping = true;
        }

        internal void Stop()
        {
            speed = Vector3.zero;
            force = Vector3.zero;
        }

        internal void Move(float dt)
        {
            if (sleeping)
            {
                return;
            }
            speed += (force + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            force = Vector3.zero;
            transform.position += speed * dt;
        }
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public float gravityScale = 1;
        public Vector2 velocity;
        private Vector2 force;

        /// <summary>
        /// This stub takes no ForceMode2D, unlike Unity, whose optional mode defaults to Force; the
        /// force is always applied as Force.
        /// </summary>
        public void AddForce(Vector2 f)
        {
            force += f * (1 / mass);
        }

        internal void Move(float dt)
        {
            velocity += (force + Physics2D.gravity * gravityScale) * dt;
            force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
    }

    public class BoxCollider : Collider
    {
    }

    /// <summary>A contact with another object, as the host sends it.</summary>
    public class Collision
    {
        public readonly GameObject gameObject;

        public Collision(GameObject other)
        {
            gameObject = other;
        }

        public Transform transform => gameObject.transform;
    }
}

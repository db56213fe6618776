// Stand-in for the game engine (UnityEngine): plain physics. Rigidbodies fall and move (Engine.cs
// steps them), triggers are spheres and axis-aligned boxes centred on their objects, and rays hit
// spheres only.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        // A force for one physics step on a body of mass 1.
        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        internal virtual bool Contains(Vector3 point) => false;

        internal virtual float Cast(Vector3 origin, Vector3 direction) => float.NaN;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override bool Contains(Vector3 point) => Vector3.Distance(point, transform.position) <= radius;

        // Distance along a normalized ray to the sphere, NaN on a miss.
        internal override float Cast(Vector3 origin, Vector3 direction)
        {
            Vector3 toOrigin = origin - transform.position;
            float b = Vector3.Dot(toOrigin, direction);
            float root = MathF.Sqrt(b * b - Vector3.Dot(toOrigin, toOrigin) + radius * radius);
            float distance = -b - root >= 0 ? -b - root : -b + root;
            return distance >= 0 ? distance : float.NaN;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override bool Contains(Vector3 point)
        {
            Vector3 d = point - transform.position;
            return Math.Abs(d.x) <= size.x / 2 && Math.Abs(d.y) <= size.y / 2 && Math.Abs(d.z) <= size.z / 2;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // The nearest hit on an enabled collider of the masked layers.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if (direction.magnitude == 0)
            {
                return false;
            }
            Vector3 ray = direction.normalized;
            float nearest = Engine.Live<Collider>()
                .Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0)
                .Select(c => c.Cast(origin, ray))
                .Where(d => d <= maxDistance)
                .DefaultIfEmpty(float.NaN).Min();
            hitInfo.point = origin + ray * nearest;
            return !float.IsNaN(nearest);
        }
    }
}

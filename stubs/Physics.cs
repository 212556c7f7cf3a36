// Stand-in for Unity: axis-aligned box colliders, rays, sphere checks, the character controller
// and rigid bodies that move in straight lines under gravity until a box stops them, and slow
// down while they rest on one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An axis-aligned box: centre and size in the object's space, rotation ignored.</summary>
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Min => World(-1);
        internal Vector3 Max => World(1);
        Vector3 World(int sign)
        {
            var s = transform.lossyScale;
            var half = new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z)) / 2;
            return transform.position + Vector3.Scale(center, s) + half * sign;
        }
        internal float Distance(Vector3 p)
        {
            Vector3 min = Min, max = Max, d = default;
            for (int i = 0; i < 3; i++) d[i] = System.Math.Max(0, System.Math.Max(min[i] - p[i], p[i] - max[i]));
            return d.magnitude;
        }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Move sweeps an axis-aligned box along each axis in turn and returns nothing. Unity's
        /// CharacterController is a capsule that climbs steps and slopes and returns
        /// CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion) => Physics.Sweep(this, motion, null);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1;
        internal HashSet<Collider> touching = new HashSet<Collider>();

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            float falloff = 1 - away.magnitude / explosionRadius;
            if (falloff > 0)
                velocity += away.normalized * (explosionForce * falloff * Engine.FixedStep / mass);
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders => Engine.objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider>()).ToArray();

        /// <summary>The nearest box along the ray; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var dir = direction.normalized;
            foreach (var c in Colliders)
            {
                // Layer 2 is always skipped, and no overload takes a layer mask. Unity's Raycast
                // skips its built-in Ignore Raycast layer only by default and lets a mask choose
                // the layers.
                if (c.gameObject.layer == 2) continue;
                Vector3 min = c.Min, max = c.Max;
                float near = float.MinValue, far = float.MaxValue;
                int axis = -1;
                bool inside = true;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    inside &= origin[i] > min[i] && origin[i] < max[i];
                    if (System.Math.Abs(dir[i]) < 1e-7f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) far = -1;
                        continue;
                    }
                    float a = (min[i] - origin[i]) / dir[i], b = (max[i] - origin[i]) / dir[i];
                    if (a > b) (a, b) = (b, a);
                    if (a > near) { near = a; axis = i; }
                    if (b < far) far = b;
                }
                if (inside || near > far || near < 0 || near > maxDistance || axis < 0) continue;
                if (hitInfo.collider != null && near >= hitInfo.distance) continue;
                var normal = Vector3.zero;
                normal[axis] = dir[axis] > 0 ? -1 : 1;
                hitInfo = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Colliders.Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Distance(position) <= radius);

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders.Where(c => c.Distance(position) <= radius).ToArray();

        /// <summary>Moves the box axis by axis, stopping at the face of any box in the way.</summary>
        internal static void Sweep(Collider self, Vector3 motion, System.Action<Collider, int> hit)
        {
            const float skin = 0.01f;
            var others = Colliders.Where(c => c != self).ToArray();
            for (int axis = 0; axis < 3; axis++)
            {
                float d = motion[axis];
                if (d == 0) continue;
                Vector3 min = self.Min, max = self.Max;
                Collider stop = null;
                foreach (var c in others)
                {
                    Vector3 cmin = c.Min, cmax = c.Max;
                    bool across = true;
                    for (int i = 0; i < 3; i++)
                        if (i != axis) across &= min[i] < cmax[i] - skin && max[i] > cmin[i] + skin;
                    if (!across) continue;
                    if (d > 0 && max[axis] <= cmin[axis] + skin && max[axis] + d > cmin[axis]) { d = cmin[axis] - max[axis]; stop = c; }
                    if (d < 0 && min[axis] >= cmax[axis] - skin && min[axis] + d < cmax[axis]) { d = cmax[axis] - min[axis]; stop = c; }
                }
                var step = Vector3.zero;
                step[axis] = d;
                self.transform.position += step;
                if (stop != null) hit?.Invoke(stop, axis);
            }
        }

        internal static void Simulate(float dt)
        {
            // Bodies never rotate here. A hit only zeroes the velocity along the blocked axis,
            // unlike Unity's rigid bodies, which also turn.
            foreach (var body in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToArray())
            {
                if (body.useGravity) body.velocity.y -= 9.81f * dt;
                var box = body.GetComponent<Collider>();
                if (box == null) { body.transform.position += body.velocity * dt; continue; }
                var now = new HashSet<Collider>();
                bool resting = false;
                Sweep(box, body.velocity * dt, (other, axis) =>
                {
                    now.Add(other);
                    resting |= axis == 1 && body.velocity.y < 0;
                    var otherBody = other.GetComponent<Rigidbody>();
                    var relative = body.velocity - (otherBody?.velocity ?? Vector3.zero);
                    body.velocity[axis] = 0;
                    if (body.touching.Contains(other)) return;
                    // Only OnCollisionEnter is sent, never OnCollisionStay or OnCollisionExit. The
                    // Collision carries only relativeVelocity, while Unity's also gives contacts
                    // and the other collider.
                    Engine.Send(body.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = relative });
                    Engine.Send(other.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = -relative });
                });
                body.touching = now;
                // Friction as of Unity's default material (0.6): a body on a box slides to a stop.
                var slide = new Vector3(body.velocity.x, 0, body.velocity.z);
                if (resting && slide.magnitude > 0)
                {
                    slide *= System.Math.Max(0, 1 - 0.6f * 9.81f * dt / slide.magnitude);
                    body.velocity = new Vector3(slide.x, body.velocity.y, slide.z);
                }
            }
        }
    }
}

// Stand-in for Unity's physics scene (Unity engine): the registry of bodies and colliders, the fixed-step update, contact messages and bounds queries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        private struct Entry
        {
            public Collider Collider;
            public Bounds Bounds;
            public Rigidbody Body;
        }

        private sealed class Contact
        {
            public Entry A;
            public Entry B;
            public bool Trigger;
        }

        private static readonly List<Collider> sColliders = new List<Collider>();
        private static readonly List<Rigidbody> sBodies = new List<Rigidbody>();
        private static readonly List<ConstantForce> sForces = new List<ConstantForce>();
        private static Dictionary<long, Contact> sContacts = new Dictionary<long, Contact>();
        private static Dictionary<long, Contact> sNext = new Dictionary<long, Contact>();
        private static readonly List<Entry> sEntries = new List<Entry>();

        internal static Vector3 sGravity = new Vector3(0f, -9.81f, 0f);
        internal static bool sQueriesHitTriggers = true;

        static PhysicsWorld()
        {
            EngineDriver.AfterFixedUpdate += Step;
            EngineDriver.OnReset += Reset;
        }

        internal static void Register(Collider c) { sColliders.Add(c); }
        internal static void Register(Rigidbody b) { sBodies.Add(b); }
        internal static void Register(ConstantForce f) { sForces.Add(f); }

        internal static void Reset()
        {
            sColliders.Clear();
            sBodies.Clear();
            sForces.Clear();
            sContacts.Clear();
            sNext.Clear();
            sGravity = new Vector3(0f, -9.81f, 0f);
            sQueriesHitTriggers = true;
        }

        private static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y)
            {
                int t = x;
                x = y;
                y = t;
            }
            return ((long)x << 32) | (uint)y;
        }

        // One physics step, run after the FixedUpdate pass: forces, integration, wheels, then contacts.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            sColliders.RemoveAll(c => c == null);
            sBodies.RemoveAll(b => b == null);
            sForces.RemoveAll(f => f == null);
            foreach (ConstantForce f in sForces.ToArray())
            {
                if (f != null && f.isActiveAndEnabled) f.Apply();
            }
            foreach (Rigidbody b in sBodies.ToArray())
            {
                if (b != null && b.gameObject.activeInHierarchy) b.Integrate(dt);
            }
            foreach (Collider c in sColliders.ToArray())
            {
                WheelCollider w = c as WheelCollider;
                if (w != null && w.IsLive) w.Sense(dt);
            }
            UpdateContacts();
        }

        /// <summary>
        /// Contacts here come from overlapping world axis-aligned bounds, and layers are never
        /// consulted, so pairs touch that Unity would keep apart by shape or by its layer collision
        /// matrix.
        /// </summary>
        private static void UpdateContacts()
        {
            // Sweep and prune along x over the colliders that take part.
            sEntries.Clear();
            foreach (Collider c in sColliders)
            {
                if (!c.IsLive || c is WheelCollider) continue;
                Rigidbody body = c.attachedRigidbody;
                if (body != null && !body.detectCollisions) continue;
                sEntries.Add(new Entry { Collider = c, Bounds = c.ComputeBounds(), Body = body });
            }
            sEntries.Sort((p, q) => p.Bounds.min.x.CompareTo(q.Bounds.min.x));
            sNext.Clear();
            for (int i = 0; i < sEntries.Count; i++)
            {
                Entry a = sEntries[i];
                float maxX = a.Bounds.max.x;
                for (int j = i + 1; j < sEntries.Count && sEntries[j].Bounds.min.x <= maxX; j++)
                {
                    Entry b = sEntries[j];
                    if (!a.Bounds.Intersects(b.Bounds)) continue;
                    if ((object)a.Body == null && (object)b.Body == null) continue;
                    if ((object)a.Body == (object)b.Body) continue;
                    bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
                    if (!trigger && !Dynamic(a.Body) && !Dynamic(b.Body)) continue;
                    long key = PairKey(a.Collider, b.Collider);
                    sNext[key] = new Contact { A = a, B = b, Trigger = trigger };
                }
            }

            var enters = new List<Contact>();
            var stays = new List<Contact>();
            var exits = new List<Contact>();
            foreach (KeyValuePair<long, Contact> pair in sNext)
            {
                if (sContacts.Remove(pair.Key)) stays.Add(pair.Value);
                else enters.Add(pair.Value);
            }
            foreach (Contact gone in sContacts.Values)
            {
                // Unity tells of no exit when a side was disabled, deactivated or destroyed.
                if (gone.A.Collider.IsLive && gone.B.Collider.IsLive) exits.Add(gone);
            }
            var swap = sContacts;
            sContacts = sNext;
            sNext = swap;
            sNext.Clear();

            foreach (Contact c in enters) Tell(c, "Enter", true);
            foreach (Contact c in stays) Tell(c, "Stay", true);
            foreach (Contact c in exits) Tell(c, "Exit", false);
        }

        private static bool Dynamic(Rigidbody body) { return (object)body != null && !body.isKinematic; }

        private static void Tell(Contact c, string phase, bool touching)
        {
            if (c.Trigger)
            {
                Send(c.A, "OnTrigger" + phase, c.B.Collider);
                Send(c.B, "OnTrigger" + phase, c.A.Collider);
                return;
            }
            Send(c.A, "OnCollision" + phase, MakeCollision(c.A, c.B, touching));
            Send(c.B, "OnCollision" + phase, MakeCollision(c.B, c.A, touching));
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        private static void Send(Entry self, string message, object arg)
        {
            Collider c = self.Collider;
            if (c == null) return;
            GameObject go = c.gameObject;
            if (Listens(go, message)) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.Body;
            if (body != null && body.gameObject != go && Listens(body.gameObject, message)) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        private static readonly Dictionary<(Type, string), bool> sListens = new Dictionary<(Type, string), bool>();

        // Whether a script on the object declares the message, so that contacts nobody hears cost little.
        private static bool Listens(GameObject go, string message)
        {
            if (!go.activeInHierarchy) return false;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                Type type = mb.GetType();
                bool has;
                if (!sListens.TryGetValue((type, message), out has))
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && !has; t = t.BaseType)
                    {
                        has = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(m => m.Name == message);
                    }
                    sListens[(type, message)] = has;
                }
                if (has) return true;
            }
            return false;
        }

        // What self learns of other: one contact at the middle of the overlap, its normal pointing from other towards self.
        private static Collision MakeCollision(Entry self, Entry other, bool touching)
        {
            Bounds a = self.Collider.IsLive ? self.Collider.ComputeBounds() : self.Bounds;
            Bounds b = other.Collider.IsLive ? other.Collider.ComputeBounds() : other.Bounds;
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            Vector3 point = (lo + hi) * 0.5f;
            Vector3 depth = hi - lo;
            int axis = 0;
            for (int i = 1; i < 3; i++)
            {
                if (depth[i] < depth[axis]) axis = i;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
            Vector3 vSelf = self.Body != null ? self.Body.GetPointVelocity(point) : Vector3.zero;
            Vector3 vOther = other.Body != null ? other.Body.GetPointVelocity(point) : Vector3.zero;
            Vector3 relative = vOther - vSelf;
            Collision col = new Collision();
            col.mCollider = other.Collider;
            col.mRelativeVelocity = relative;
            col.mContacts = touching
                ? new[] { new ContactPoint { mPoint = point, mNormal = normal, mOtherCollider = other.Collider } }
                : new ContactPoint[0];
            return col;
        }

        // Queries

        private static bool Passes(Collider c, int mask, QueryTriggerInteraction q)
        {
            if ((mask & (1 << c.gameObject.layer)) == 0) return false;
            if (!c.isTrigger) return true;
            if (q == QueryTriggerInteraction.UseGlobal) return Physics.queriesHitTriggers;
            return q == QueryTriggerInteraction.Collide;
        }

        // A sphere (radius 0: a ray) swept along dir against the collider's bounds; a start inside counts only when keepOverlaps.
        private static bool Sweep(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, bool keepOverlaps, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Bounds shape = c.ComputeBounds();
            Bounds grown = shape;
            if (radius > 0f) grown.Expand(radius * 2f);
            Vector3 lo = grown.min, hi = grown.max;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Math.Min(exit, t2);
            }
            if (exit < 0f || enter > exit || enter > maxDistance) return false;
            hit.mCollider = c;
            if (enter < 0f || axis < 0)
            {
                if (!keepOverlaps) return false;
                hit.mNormal = -dir;
                return true;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = dir[axis] > 0f ? -1f : 1f;
            Vector3 at = origin + dir * enter;
            hit.mDistance = enter;
            hit.mNormal = normal;
            hit.mPoint = radius > 0f ? shape.ClosestPoint(at) : at;
            return true;
        }

        private static bool Queryable(Collider c) { return c.IsLive && !(c is WheelCollider); }

        internal static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q, bool keepOverlaps)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector3 dir = direction.normalized;
            foreach (Collider c in sColliders)
            {
                RaycastHit hit;
                if (Queryable(c) && Passes(c, mask, q) && Sweep(c, origin, dir, radius, maxDistance, keepOverlaps, out hit)) hits.Add(hit);
            }
            hits.Sort((p, r) => p.distance.CompareTo(r.distance));
            return hits;
        }

        internal static bool CastFirst(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            List<RaycastHit> hits = CastAll(origin, direction, radius, maxDistance, mask, q, false);
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        // The wheel's ground: the nearest solid collider below it that is static or kinematic; a sunk wheel is held by it too.
        internal static bool WheelRay(WheelCollider wheel, Vector3 origin, Vector3 down, float length, out RaycastHit ground)
        {
            ground = default(RaycastHit);
            Rigidbody own = wheel.attachedRigidbody;
            bool found = false;
            foreach (Collider c in sColliders)
            {
                if (!Queryable(c) || c.isTrigger) continue;
                // Vehicles pass through each other here (no collision response), so a wheel stands on no other moving body.
                Rigidbody other = c.attachedRigidbody;
                if (other != null && (other == own || !other.isKinematic)) continue;
                RaycastHit hit;
                if (!Sweep(c, origin, down, 0f, length, true, out hit)) continue;
                if (hit.mDistance == 0f)
                {
                    hit.mPoint = origin;
                    hit.mNormal = -down;
                }
                if (!found || hit.mDistance < ground.mDistance) ground = hit;
                found = true;
            }
            return found;
        }
    }
}

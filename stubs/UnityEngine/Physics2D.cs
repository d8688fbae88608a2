// Stand-in for the Unity engine (not Unity): the plainest 2D physics that lets the dive happen:
// bodies move by their velocity under gravity and drag, and box colliders report when they begin
// to overlap, with no contact response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float drag;
        public bool simulated = true;
        public RigidbodyConstraints2D constraints;
        internal float angle;

        /// <summary>Degrees, not wrapped; writing it turns the transform.</summary>
        public float rotation
        {
            get => angle;
            set
            {
                angle = value;
                transform.SetRotationFromBody(value);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    static class Physics2D
    {
        static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();

        internal static void Step(GameObject[] objects, float dt)
        {
            var boxes = new List<BoxCollider2D>();
            foreach (GameObject o in objects)
            {
                if (!o.activeInHierarchy) continue;
                Rigidbody2D body = o.GetComponent<Rigidbody2D>();
                if (body != null && body.simulated)
                {
                    Vector2 v = body.velocity;
                    v.y -= 9.81f * body.gravityScale * dt;
                    v.x /= 1 + dt * body.drag;
                    v.y /= 1 + dt * body.drag;
                    if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
                    body.velocity = v;
                    o.transform.position = o.transform.position + (Vector3)v * dt;
                }
                BoxCollider2D box = o.GetComponent<BoxCollider2D>();
                if (box != null && box.enabled) boxes.Add(box);
            }
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if (!Overlap(a, b) || !(Moves(a) || Moves(b)))
                    {
                        touching.Remove((a, b));
                        continue;
                    }
                    if (!touching.Add((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Tell(a, "OnTriggerEnter2D", b);
                        Tell(b, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                        Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a });
                    }
                }
            }
        }

        static bool Moves(BoxCollider2D c) => c.GetComponent<Rigidbody2D>() is Rigidbody2D body && body.simulated;

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 p = a.transform.position, q = b.transform.position;
            Vector3 s = a.transform.localScale, t = b.transform.localScale;
            // Boxes are tested as unrotated, unlike Unity, where a box collider turns with its
            // object.
            return Math.Abs(p.x - q.x) * 2 < a.size.x * s.x + b.size.x * t.x && Math.Abs(p.y - q.y) * 2 < a.size.y * s.y + b.size.y * t.y;
        }

        static void Tell(Collider2D c, string message, object argument)
        {
            foreach (Component b in c.gameObject.components.ToArray())
            {
                // Disabled behaviours get no message, unlike Unity, which sends collision and
                // trigger messages to disabled MonoBehaviours too.
                if (b is MonoBehaviour m && m.enabled) Engine.Send(m, message, argument);
            }
        }
    }
}

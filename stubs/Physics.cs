// Stand-in for the game engine's 2D physics (see README): bodies move by their velocity, fall and
// stand on solid boxes below them, and touching boxes send the trigger and collision messages.
// No forces, rotation, walls or shapes other than boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    /// <summary>
    /// A box of the given size centred on its object.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        public const float gravity = 9.81f;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Touching counts as overlapping.
        /// </summary>
        static bool Overlaps(Collider2D c, Vector2 point, Vector2 size)
        {
            Vector3 p = c.transform.position;
            return System.Math.Abs(p.x - point.x) <= (c.size.x + size.x) / 2 + 1e-4f && System.Math.Abs(p.y - point.y) <= (c.size.y + size.y) / 2 + 1e-4f;
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            return Engine.Live<Collider2D>().FirstOrDefault(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && Overlaps(c, point, size));
        }

        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Engine.Live<Collider2D>().Where(c => c.enabled).ToList();
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                Collider2D own = body.GetComponent<Collider2D>();
                body.velocity.y -= gravity * dt;
                Vector3 p = body.transform.position;
                p.x += body.velocity.x * dt;
                p.y += body.velocity.y * dt;

                // A solid top that the body's lower half reaches, falling or carried, holds it up.
                foreach (Collider2D c in colliders.Where(c => c != own && !c.isTrigger && body.velocity.y <= 0))
                {
                    float top = c.transform.position.y + c.size.y / 2;
                    if (System.Math.Abs(p.x - c.transform.position.x) < (own.size.x + c.size.x) / 2 && p.y - own.size.y / 2 <= top && top <= p.y)
                    {
                        p.y = top + own.size.y / 2;
                        body.velocity.y = 0f;
                    }
                }
                body.transform.position = p;

                foreach (Collider2D c in colliders.Where(c => c != own && Overlaps(own, c.transform.position, c.size)))
                {
                    bool before = contacts.Contains((own, c));
                    touching.Add((own, c));
                    if (own.isTrigger || c.isTrigger)
                    {
                        if (!before)
                        {
                            Send(own, c, "OnTriggerEnter2D");
                        }
                    }
                    else
                    {
                        Send(own, c, before ? "OnCollisionStay2D" : "OnCollisionEnter2D");
                    }
                }
            }

            foreach ((Collider2D a, Collider2D b) in contacts.Where(pair => !touching.Contains(pair) && !pair.Item1.isTrigger && !pair.Item2.isTrigger))
            {
                Send(a, b, "OnCollisionExit2D");
            }
            contacts = touching;
        }

        /// <summary>
        /// Tells the behaviours of each object about the other one.
        /// </summary>
        static void Send(Collider2D a, Collider2D b, string message)
        {
            bool trigger = message == "OnTriggerEnter2D";
            a.gameObject.Send(message, trigger ? b : new Collision2D { gameObject = b.gameObject });
            b.gameObject.Send(message, trigger ? a : new Collision2D { gameObject = a.gameObject });
        }
    }
}

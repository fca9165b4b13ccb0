// Stand-in of the Unity engine's 2D physics: bodies, colliders, contacts, the layer queries and ignored pairs.
// Nothing detects collisions: contacts begin through Engine.Touch, and Engine.Frame moves the bodies.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public class PhysicsMaterial2D : Object { }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Rigidbody2D : Component
    {
        internal Vector2 force;
        internal Vector2? target;

        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        public RigidbodyConstraints2D constraints;
        public RigidbodyType2D bodyType;
        public CollisionDetectionMode2D collisionDetectionMode;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
                velocity += force / mass;
            else
                this.force += force;
        }

        public void MovePosition(Vector2 position) => target = position;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector2 extents => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 extents => size / 2;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);
        internal override Vector2 extents => size / 2;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        readonly ContactPoint2D contact;

        public GameObject gameObject { get; }

        /// <summary>The contact as the object that receives it sees it: the other object and the normal toward itself.</summary>
        public Collision2D(GameObject other, Vector2 normal)
        {
            gameObject = other;
            contact = new ContactPoint2D { normal = normal };
        }

        public ContactPoint2D GetContact(int index) => contact;
    }

    public static class Physics2D
    {
        internal static readonly List<(Collider2D, Collider2D)> ignored = new List<(Collider2D, Collider2D)>();

        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>
        /// The angle is ignored. Each collider, capsules included, is tested as an axis-aligned box
        /// of its extents around its object's position, with no offset or scale. Unity instead
        /// rotates the query box.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            foreach (GameObject Objeto in Engine.objects)
                if (Objeto.activeInHierarchy && (layerMask & (1 << Objeto.layer)) != 0)
                    foreach (Component Parte in Objeto.components)
                        if (Parte is Collider2D Colisionador && Colisionador.enabled)
                        {
                            Vector2 Distancia = (Vector2)Objeto.transform.position - point;
                            Vector2 Alcance = Colisionador.extents + size / 2;
                            if (System.Math.Abs(Distancia.x) < Alcance.x && System.Math.Abs(Distancia.y) < Alcance.y)
                                return Colisionador;
                        }
            return null;
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => ignored.Add((collider1, collider2));

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) =>
            ignored.Contains((collider1, collider2)) || ignored.Contains((collider2, collider1));
    }
}

// Stand-in of the Unity engine: input, time, logging and the attributes the scripts use, and Engine, the host's
// side of it, which runs the frames of the one scene that the GameObjects make and the contacts between them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only six keys exist here, while Unity's KeyCode covers every key.
    /// </summary>
    public enum KeyCode { RightArrow, LeftArrow, UpArrow, DownArrow, Z, C }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> next = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>Host side: the key is held, or not, from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
                next.Add(key);
            else
                next.Remove(key);
        }

        internal static void BeginFrame()
        {
            foreach (KeyCode Tecla in next)
                if (!held.Contains(Tecla))
                    down.Add(Tecla);
            held = new HashSet<KeyCode>(next);
        }

        internal static void EndFrame() => down.Clear();

        internal static void Clear()
        {
            held.Clear();
            next.Clear();
            down.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s, while Unity measures each real frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Kept but read by nothing in this stub; Unity uses it to cap the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is ignored; Unity shows it in the Inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public static class Engine
    {
        sealed class Contact
        {
            public GameObject a, b;
            public Vector2 normal;
            public Vector3 positionA, positionB;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Contact> contacts = new List<Contact>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;

        /// <summary>One frame of 1/60 s: Start, FixedUpdate, the physics step, Update, coroutines, OnRenderImage.</summary>
        public static void Frame()
        {
            frame++;
            Time.timeSinceLevelLoad = frame / 60f;
            Input.BeginFrame();

            foreach (MonoBehaviour Comportamiento in Behaviours())
                if (!Comportamiento.started && Comportamiento.enabled && Comportamiento.gameObject.activeInHierarchy)
                {
                    Comportamiento.started = true;
                    Call(Comportamiento, "Start");
                }
            // FixedUpdate runs exactly once per frame here; Unity runs it on its own fixed
            // timestep, zero or more times per frame.
            Broadcast("FixedUpdate");
            Step();
            Broadcast("Update");
            foreach (MonoBehaviour Comportamiento in Behaviours())
                Comportamiento.ResumeCoroutines();
            Broadcast("OnRenderImage", null, null);

            Input.EndFrame();
        }

        /// <summary>Empties the scene and starts time and keys again.</summary>
        public static void Clear()
        {
            objects.Clear();
            contacts.Clear();
            Physics2D.ignored.Clear();
            Input.Clear();
            frame = 0;
            Time.timeSinceLevelLoad = 0;
        }

        /// <summary>A contact begins as on impact: a gets OnCollisionEnter2D with normal, b with its opposite.</summary>
        public static void Touch(GameObject a, GameObject b, Vector2 normal)
        {
            Contact Contacto = new Contact { a = a, b = b, normal = normal, positionA = a.transform.position, positionB = b.transform.position };
            RemoveApproach(Contacto);
            contacts.Add(Contacto);
            Notify(Contacto, "OnCollisionEnter2D");
        }

        public static void Untouch(GameObject a, GameObject b)
        {
            foreach (Contact Contacto in contacts.FindAll(c => (c.a == a && c.b == b) || (c.a == b && c.b == a)))
                End(Contacto);
        }

        internal static void Remove(GameObject gameObject)
        {
            objects.Remove(gameObject);
            contacts.RemoveAll(c => c.a == gameObject || c.b == gameObject);
        }

        internal static void Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            if (!methods.TryGetValue((behaviour.GetType(), name), out MethodInfo Metodo))
                methods[(behaviour.GetType(), name)] = Metodo =
                    behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (Metodo != null && !behaviour.destroyed)
                Metodo.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null,
                    Metodo.GetParameters().Length == 0 ? null : args, null);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> Lista = new List<MonoBehaviour>();
            foreach (GameObject Objeto in objects.ToArray())
                foreach (Component Parte in Objeto.components)
                    if (Parte is MonoBehaviour Comportamiento)
                        Lista.Add(Comportamiento);
            return Lista;
        }

        static void Broadcast(string name, params object[] args)
        {
            foreach (GameObject Objeto in objects.ToArray())
                Send(Objeto, name, args);
        }

        static void Send(GameObject gameObject, string name, params object[] args)
        {
            foreach (Component Parte in gameObject.components.ToArray())
                if (Parte is MonoBehaviour Comportamiento && Comportamiento.enabled && gameObject.activeInHierarchy)
                    Call(Comportamiento, name, args);
        }

        static void Notify(Contact contact, string name)
        {
            Send(contact.a, name, new Collision2D(contact.b, contact.normal));
            Send(contact.b, name, new Collision2D(contact.a, -contact.normal));
        }

        static void End(Contact contact)
        {
            contacts.Remove(contact);
            Notify(contact, "OnCollisionExit2D");
        }

        /// <summary>Takes from the first body, or else the second, the part of its velocity that goes into the contact.</summary>
        static void RemoveApproach(Contact contact)
        {
            Rigidbody2D Cuerpo = contact.a.GetComponent<Rigidbody2D>();
            Vector2 Normal = contact.normal;
            if (Cuerpo == null || Cuerpo.bodyType != RigidbodyType2D.Dynamic)
            {
                Cuerpo = contact.b.GetComponent<Rigidbody2D>();
                Normal = -Normal;
            }
            if (Cuerpo != null && Cuerpo.bodyType == RigidbodyType2D.Dynamic && Vector2.Dot(Cuerpo.velocity, Normal) < 0)
                Cuerpo.velocity -= Normal * Vector2.Dot(Cuerpo.velocity, Normal);
        }

        /// <summary>
        /// Bodies move by gravity, force and velocity only. No contact is ever detected: contacts
        /// exist only when the host calls Touch, while Unity finds collisions itself.
        /// </summary>
        static void Step()
        {
            List<Rigidbody2D> Cuerpos = new List<Rigidbody2D>();
            foreach (GameObject Objeto in objects)
                if (Objeto.activeInHierarchy && Objeto.GetComponent<Rigidbody2D>() is Rigidbody2D Cuerpo)
                    Cuerpos.Add(Cuerpo);

            foreach (Rigidbody2D Cuerpo in Cuerpos)
                if (Cuerpo.bodyType == RigidbodyType2D.Dynamic)
                {
                    Cuerpo.velocity += (Physics2D.gravity * Cuerpo.gravityScale + Cuerpo.force / Cuerpo.mass) * Time.deltaTime;
                    if ((Cuerpo.constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                        Cuerpo.velocity.x = 0;
                    if ((Cuerpo.constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
                        Cuerpo.velocity.y = 0;
                }
            foreach (Contact Contacto in contacts)
                RemoveApproach(Contacto);

            List<Contact> Movidos = contacts.FindAll(c => c.a.transform.position != c.positionA || c.b.transform.position != c.positionB);
            foreach (Rigidbody2D Cuerpo in Cuerpos)
            {
                Vector2? Destino = Cuerpo.target;
                Cuerpo.force = Vector2.zero;
                Cuerpo.target = null;
                if (Cuerpo.bodyType == RigidbodyType2D.Static || Cuerpo.constraints == RigidbodyConstraints2D.FreezeAll)
                    continue;
                if (Destino.HasValue)
                    Cuerpo.transform.position = Destino.Value;
                else if (Cuerpo.velocity != Vector2.zero)
                    Cuerpo.transform.position += (Vector3)(Cuerpo.velocity * Time.deltaTime);
            }

            foreach (Contact Contacto in contacts.ToArray())
            {
                Vector2 Separacion = (Contacto.a.transform.position - Contacto.positionA) - (Contacto.b.transform.position - Contacto.positionB);
                Contacto.positionA = Contacto.a.transform.position;
                Contacto.positionB = Contacto.b.transform.position;
                if (Movidos.Contains(Contacto) || Vector2.Dot(Separacion, Contacto.normal) > 1e-6f)
                    End(Contacto);
            }
        }
    }
}

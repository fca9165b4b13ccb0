// Stand-in of the Unity engine: objects, components, behaviours with their coroutines, and transforms.
// Positions are the parent's position plus the local one; a transform's rotation is its own z angle.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Only this object's own components are copied, through Copy. Its children are not cloned,
        /// unlike Unity, which clones the whole hierarchy. Components are shallow MemberwiseClone
        /// copies, so their reference fields are shared with the original, unlike Unity, which
        /// copies serialized data into new instances.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject Original = original as GameObject ?? (original as Component).gameObject;
            GameObject Copia = new GameObject(Original.name + "(Clone)") { tag = Original.tag, layer = Original.layer };
            Copia.SetActive(Original.activeSelf);
            foreach (Component Parte in Original.components)
                if (Parte is not Transform)
                    Copia.Attach(Parte.Copy());
            Copia.transform.position = position;
            Copia.transform.rotation = rotation;

            if (original is GameObject)
                return Copia as T;
            return Copia.components[Original.components.IndexOf(original as Component)] as T;
        }

        /// <summary>
        /// Destruction takes effect at once, unlike Unity, which delays it until the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject Objeto)
            {
                foreach (Transform Hijo in new List<Transform>(Objeto.transform.children))
                    Destroy(Hijo.gameObject);
                Objeto.transform.parent = null;
                Engine.Remove(Objeto);
                foreach (Component Parte in Objeto.components)
                    Parte.destroyed = true;
            }
            obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component part)
        {
            part.gameObject = this;
            components.Add(part);
            return part;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() where T : Component
        {
            foreach (Component Parte in components)
                if (Parte is T Buscado)
                    return Buscado;
            return null;
        }

        /// <summary>
        /// Only the flag changes: this call sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>Calls the method on every behaviour of this object that has it, public or not.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component Parte in components.ToArray())
                if (Parte is MonoBehaviour Comportamiento)
                    Engine.Call(Comportamiento, methodName, value);
        }

        public static GameObject Find(string name) =>
            Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
        internal float wakeTime;
        internal bool stopped;

        /// <summary>Runs the routine up to its next yield; false once it has ended or been stopped.</summary>
        internal bool Advance()
        {
            if (stopped || !routine.MoveNext())
                return false;
            frame = Engine.frame;
            wakeTime = routine.Current is WaitForSeconds Espera ? Time.timeSinceLevelLoad + Espera.seconds - 1e-4f : 0;
            return true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine Rutina = new Coroutine { routine = routine };
            coroutines.Add(Rutina);
            if (!Rutina.Advance())
                coroutines.Remove(Rutina);
            return Rutina;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine Rutina in coroutines.FindAll(c => c.routine == routine))
            {
                Rutina.stopped = true;
                coroutines.Remove(Rutina);
            }
        }

        internal void ResumeCoroutines()
        {
            foreach (Coroutine Rutina in coroutines.ToArray())
                if (Rutina.frame < Engine.frame && Time.timeSinceLevelLoad >= Rutina.wakeTime && !Rutina.Advance())
                    coroutines.Remove(Rutina);
        }

        internal override Component Copy()
        {
            MonoBehaviour Copia = (MonoBehaviour)base.Copy();
            Copia.started = false;
            Copia.coroutines = new List<Coroutine>();
            return Copia;
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Quaternion localRotation;

        public Vector3 localPosition;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 Posicion = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = Posicion;
            }
        }

        /// <summary>
        /// Only the object's own rotation: a parent's rotation is not combined into it, unlike
        /// Unity's world rotation. Position likewise ignores the parent's rotation and scale.
        /// </summary>
        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public Vector3 eulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = new Quaternion(value.z);
        }

        public Transform GetChild(int index) => children[index];
    }
}

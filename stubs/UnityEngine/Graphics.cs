// Stand-in of the Unity engine's animation and drawing: animators keep their parameters and the state last
// played, with no clips; renderers, materials and particles keep their values, and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, float> parameters = new Dictionary<string, float>();
        string state = "";
        float stateStart;

        /// <summary>The state last played; the host shows it.</summary>
        public string currentStateName => state;

        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => (int)GetFloat(name);
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name);

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            state = stateName;
            stateStart = Time.timeSinceLevelLoad - normalizedTime;
        }

        /// <summary>
        /// normalizedTime here is seconds since Play; in Unity it counts lengths of the state's
        /// clip.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(state, Time.timeSinceLevelLoad - stateStart);

        internal override Component Copy()
        {
            Animator Copia = (Animator)base.Copy();
            Copia.parameters = new Dictionary<string, float>(parameters);
            return Copia;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        public float normalizedTime { get; }

        internal AnimatorStateInfo(string state, float normalizedTime)
        {
            this.state = state;
            this.normalizedTime = normalizedTime;
        }

        public bool IsName(string name) => state == name;
        /// <summary>
        /// Compares the start of the state name; Unity compares the tag set on the state.
        /// </summary>
        public bool IsTag(string tag) => state.StartsWith(tag);
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader Encontrado))
                shaders[name] = Encontrado = new Shader { name = name };
            return Encontrado;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Color color = Color.white;
        public Material material = new Material(Shader.Find("Sprites/Default"));
    }

    public class RenderTexture : Object { }

    public static class Graphics
    {
        /// <summary>
        /// Draws nothing; Unity copies source to dest through the material.
        /// </summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}

// Stand-in for Unity's engine components (UnityEngine): Camera, Animator with animation events,
// SpriteRenderer, AudioSource, ParticleSystem, LineRenderer, Material, Sprite. They hold their state
// and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => 1920f / 1080f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c =>
            !c.destroyed && c.enabledState && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

        /// <summary>For a 1920x1080 screen.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
            transform.position.x + (p.x - 960) / 540 * orthographicSize,
            transform.position.y + (p.y - 540) / 540 * orthographicSize, p.z);
    }

    public sealed class AnimationEvent
    {
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent e) => events = events.Append(e).ToArray();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public sealed class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal string state;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>Records the state and sends its clip's events to this object, as SendMessage does.</summary>
        public void Play(string stateName)
        {
            state = stateName;
            if (!enabledState || !gameObject.activeInHierarchy || runtimeAnimatorController == null) return;
            foreach (var clip in runtimeAnimatorController.animationClips.Where(c => c.name == stateName))
                foreach (var e in clip.events) gameObject.SendMessage(e.functionName);
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;

        internal override Component CopyTo(GameObject target)
        {
            var a = (Animator)base.CopyTo(target);
            a.parameters = new Dictionary<string, object>(parameters);
            return a;
        }
    }

    public sealed class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public sealed class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public sealed class Material : Object { }

    public sealed class Sprite : Object { }

    public sealed class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public Material material;

        public int positionCount
        {
            get => positions.Length;
            set { var p = positions; System.Array.Resize(ref p, value < 0 ? 0 : value); positions = p; }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        internal override Component CopyTo(GameObject target)
        {
            var l = (LineRenderer)base.CopyTo(target);
            l.positions = (Vector3[])positions.Clone();
            return l;
        }
    }
}

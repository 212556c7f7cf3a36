// Stand-in for Unity: cameras, the animator with its clips and events, sound, lines and particles.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>Every clip that Play played, in order.</summary>
        public List<AudioClip> played = new List<AudioClip>();
        public void Play() => played.Add(clip);
    }

    /// <summary>A clip sends its event to the object's scripts when it starts, then plays next, if
    /// any; a clip with a condition plays only while the integer parameter onlyIf is below below.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public string Event;
        public AnimationClip next;
        public string onlyIf;
        public int below;
    }

    /// <summary>The clips, and which clip each parameter plays: a trigger by its name, a bool by its
    /// name when it turns true and by "!" and its name when it turns false. A bool's clip plays as on
    /// a layer of its own: it sends its event and leaves the playing clip running.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        public Dictionary<string, AnimationClip> plays = new Dictionary<string, AnimationClip>();
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        AnimationClip playing;
        float playTime;

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetInteger(string name, int value) => integers[name] = value;
        public void SetBool(string name, bool value)
        {
            bools.TryGetValue(name, out bool old);
            bools[name] = value;
            if (old != value) Play(value ? name : "!" + name, true);
        }
        /// <summary>Back to the first state with every parameter cleared.</summary>
        public void Rebind()
        {
            triggers.Clear(); integers.Clear(); bools.Clear();
            playing = null;
        }

        void OnDisable() => Rebind();
        void Update()
        {
            foreach (var trigger in triggers.ToArray()) Play(trigger);
            triggers.Clear();
            if (playing != null && (playTime += Time.deltaTime) >= playing.length)
            {
                var next = playing.next;
                playing = null;
                if (next != null) Begin(next);
            }
        }
        void Play(string parameter, bool layer = false)
        {
            if (runtimeAnimatorController != null && runtimeAnimatorController.plays.TryGetValue(parameter, out var clip))
                Begin(clip, layer);
        }
        void Begin(AnimationClip clip, bool layer = false)
        {
            if (clip.onlyIf != null && (integers.TryGetValue(clip.onlyIf, out int v) ? v : 0) >= clip.below) return;
            if (!layer) (playing, playTime) = (clip, 0);
            if (clip.Event != null) Engine.Send(gameObject, clip.Event);
        }
    }

    public class LineRenderer : Behaviour
    {
        public float widthMultiplier = 1;
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

// Stand-in for Unity's engine parts (collider, animator, audio, nav agent, camera, sprites, UI and
// events): a plain engine that lets the scripts run. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>A box; a pair of them, one a trigger, sends trigger messages while they overlap.</summary>
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        public Bounds bounds { get { return new Bounds(transform.position, size); } }
    }

    /// <summary>
    /// Animator controller asset data: a first state and, for each trigger, the states it plays in
    /// turn, each for a set time, the last one held.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal string firstState;
        internal readonly Dictionary<string, (string state, float seconds)[]> triggers = new Dictionary<string, (string, float)[]>();

        public RuntimeAnimatorController(string firstState)
        {
            this.firstState = firstState;
        }

        public RuntimeAnimatorController AddTrigger(string trigger, params (string state, float seconds)[] states)
        {
            triggers[trigger] = states;
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] string m_state;
        [NonSerialized] float m_stateEnd;
        [NonSerialized] Queue<(string state, float seconds)> m_next = new Queue<(string, float)>();
        [NonSerialized] readonly SortedDictionary<string, bool> m_bools = new SortedDictionary<string, bool>();

        string state { get { return m_state ?? runtimeAnimatorController?.firstState ?? ""; } }

        public void SetTrigger(string name)
        {
            if (runtimeAnimatorController != null && runtimeAnimatorController.triggers.TryGetValue(name, out var states))
            {
                m_next = new Queue<(string, float)>(states);
                m_stateEnd = Time.time;
                Play();
            }
        }

        public void SetBool(string name, bool value)
        {
            m_bools[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = state };
        }

        internal void Play()
        {
            if (m_next.Count > 0 && Time.time >= m_stateEnd)
            {
                var next = m_next.Dequeue();
                m_state = next.state;
                m_stateEnd = Time.time + next.seconds;
            }
        }

        /// <summary>The state and the bools that are set, as the screen shows them.</summary>
        public override string ToString()
        {
            return string.Join(" ", new[] { state }.Concat(m_bools.Where(b => b.Value).Select(b => b.Key)));
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>Plays a clip for its length and prints a line when the sound starts.</summary>
    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> delayed = new List<AudioSource>();
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] float m_start;
        [NonSerialized] float m_end;
        [NonSerialized] AudioClip m_playing;

        public bool isPlaying { get { return m_playing != null && Time.time >= m_start && Time.time < m_end; } }

        public void PlayOneShot(AudioClip oneShot)
        {
            PlayDelayed(0, oneShot);
        }

        public void PlayDelayed(float delay)
        {
            PlayDelayed(delay, clip);
        }

        void PlayDelayed(float delay, AudioClip playing)
        {
            m_playing = playing;
            m_start = Time.time + delay;
            m_end = m_start + (playing == null ? 0 : playing.length);
            delayed.Add(this);
            StartDelayed();
        }

        public void Stop()
        {
            m_playing = null;
            delayed.Remove(this);
        }

        internal static void StartDelayed()
        {
            foreach (var source in delayed.Where(s => Time.time >= s.m_start).ToList())
            {
                delayed.Remove(source);
                if (!source.destroyed && source.m_playing != null)
                {
                    Console.WriteLine("Sound: " + source.m_playing.name + " on " + source.outputAudioMixerGroup?.name + " at " + source.transform.position);
                }
            }
        }
    }

    /// <summary>An orthographic camera looking along its z axis.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = position - transform.position;
            return new Vector3(local.x / (2 * orthographicSize * aspect) + 0.5f, local.y / (2 * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3((position.x - 0.5f) * 2 * orthographicSize * aspect, (position.y - 0.5f) * 2 * orthographicSize, position.z);
        }
    }

    /// <summary>A sprite; missing art is a blank one with a name.</summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
            Console.WriteLine("Music: snapshot " + name + " in " + timeToReach + " s");
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        /// <summary>Host: the flat floor the agents walk on.</summary>
        public static Bounds floor = new Bounds(Vector3.zero, new Vector3(100, 0, 100));

        /// <summary>The floor point nearest to the one asked, if it lies within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit.position = new Vector3(Mathf.Clamp(sourcePosition.x, floor.min.x, floor.max.x), floor.center.y,
                Mathf.Clamp(sourcePosition.z, floor.min.z, floor.max.z));
            return Vector3.Distance(hit.position, sourcePosition) <= maxDistance;
        }
    }

    /// <summary>Walks straight to its destination at its speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        [NonSerialized] Vector3? m_destination;

        public Vector3 destination
        {
            get { return m_destination ?? transform.position; }
            set { m_destination = value; }
        }

        [NonSerialized] Vector3 m_velocity;

        /// <summary>Zero while the agent is disabled.</summary>
        public Vector3 velocity { get { return enabled ? m_velocity : Vector3.zero; } }

        internal void Move()
        {
            Vector3 way = destination - transform.position;
            float step = speed * Time.deltaTime;
            Vector3 move = way.magnitude <= step ? way : way.normalized * step;
            transform.position += move;
            m_velocity = move / Time.deltaTime;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void Invoke()
        {
            m_listeners.ToList().ForEach(call => call());
        }
    }
}

// Stand-in for Unity's Transform and the plain components the scripts use: renderers and materials
// (nothing is drawn), TextMesh, Light, Animator (keeps its parameters; no controller, so no state),
// ParticleSystem, AudioSource and AudioClip (no sound is made; clips have their lengths), CanvasGroup.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] Vector3 lp;
        [SerializeField] Quaternion lr = Quaternion.identity;
        [SerializeField] Vector3 ls = Vector3.one;
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();

        public Transform parent => p;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);

        public Vector3 position
        {
            get => p == null ? lp : p.TransformPoint(lp);
            set => lp = p == null ? value : p.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, point);
            return p == null ? v : p.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((p == null ? point : p.InverseTransformPoint(point)) - lp);
            return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform parent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            p?.kids.Remove(this);
            p = parent;
            parent?.kids.Add(this);
            position = pos;
            rotation = rot;
            ls = parent == null ? scale : new Vector3(scale.x / parent.lossyScale.x, scale.y / parent.lossyScale.y, scale.z / parent.lossyScale.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { if (source != null) { color = source.color; name = source.name; } }
    }

    public class Mesh : Object { }
    public class Sprite : Object { }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        /// <summary>
        /// In Unity, reading material also makes the copy the renderer's first shared material.
        /// Here the copy is kept apart, so sharedMaterials still hold the original.
        /// </summary>
        Material instance;
        /// <summary>This renderer's own copy of its first material.</summary>
        public Material material => instance ??= new Material(sharedMaterials.Length > 0 ? sharedMaterials[0] : null);
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer { public Color color = Color.white; }
    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Light : Behaviour { public float intensity = 1; }

    public class ParticleSystem : Component
    {
        /// <summary>Nothing is drawn here, so there are no particles to emit.</summary>
        public void Play() { }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        /// <summary>With no animator controller there is no state, so the name is empty.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo("");
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };

        /// <summary>Reads a RIFF WAVE file's format and data chunk for its length.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
            int at = 12;
            while (Encoding.ASCII.GetString(wav, at, 4) != "data") at += 8 + BitConverter.ToInt32(wav, at + 4);
            int bytes = BitConverter.ToInt32(wav, at + 4);
            return new AudioClip { name = name, length = (float)bytes / (rate * channels * bits / 8) };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        AudioClip playing;
        float startedAt;

        public void Play() { playing = clip; startedAt = Time.time; }
        /// <summary>
        /// In Unity, a one-shot plays over the source's clip without stopping it. Here it replaces
        /// what is playing, so isPlaying then follows only the one-shot's length.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { playing = oneShot; startedAt = Time.time; }
        public void Stop() => playing = null;
        public bool isPlaying => playing != null && (loop && playing == clip || Time.time - startedAt < playing.length);
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float a = 1;
        /// <summary>Kept within 0..1.</summary>
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        public bool interactable = true;
    }

    public enum FontStyle { Normal, Bold, Italic }
}

// Stand-in for the game engine (UnityEngine): what a player sees and hears. Nothing is drawn or
// played: each change is one line on the console screen (Engine.Show).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];

        public Material material
        {
            get => sharedMaterials.FirstOrDefault();
            set => materials = new[] { value }.Concat(sharedMaterials.Skip(1)).ToArray();
        }

        public Material[] materials
        {
            get => (Material[])sharedMaterials.Clone();
            set
            {
                sharedMaterials = (Material[])value.Clone();
                Engine.Show(gameObject, "materials " + string.Join(", ", value.Select(m => m.name)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public float intensity;
    }

    public class AudioClip : Object
    {
        public int frequency;
        private float[] clipData;

        // The clip's length in samples
        public int samples => clipData.Length;

        // A clip of mono samples, made by the host.
        public AudioClip(string name, float[] samples, int frequency)
        {
            this.name = name;
            this.clipData = samples;
            this.frequency = frequency;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = offsetSamples + i < clipData.Length ? clipData[offsetSamples + i] : 0;
            }
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] private float playedAt = -1;

        // Samples since Play
        private float playedSamples => (Time.time - playedAt) * clip.frequency;

        // A clip plays once, from Play to its end.
        public bool isPlaying => playedAt >= 0 && clip != null && playedSamples < clip.samples;

        // The play position; back at 0 when the clip has ended.
        public int timeSamples => isPlaying ? (int)playedSamples : 0;

        public void Play()
        {
            playedAt = Time.time;
            Engine.Show(gameObject, "sound " + clip?.name);
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) => Engine.Show(gameObject, "trigger " + name);

        public void SetBool(string name, bool value)
        {
            if (bools.GetValueOrDefault(name) != value)
            {
                Engine.Show(gameObject, name + " " + value);
            }
            bools[name] = value;
        }
    }

    // The stand-in's one base for the three kinds of text the scripts set.
    public class TextDisplay : Behaviour
    {
        private string shown = "";

        public string text
        {
            get => shown;
            set
            {
                shown = value;
                Engine.Show(gameObject, "\"" + value?.Replace("\n", " | ") + "\"");
            }
        }
    }

    public class TextMesh : TextDisplay
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : TextDisplay
    {
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.TextDisplay
    {
    }
}

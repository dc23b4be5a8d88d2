// Stand-in for the Unity engine: rendering, particles, audio and post-processing as plain stand-ins (nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        /// <summary>
        /// These are plain fields, so callers share one array; Unity's mesh properties copy the
        /// arrays on both read and write.
        /// </summary>
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public int[] triangles;
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _values = new Dictionary<int, object>(source._values);
        }

        public void SetColor(int nameID, Color value)
        {
            _values[nameID] = value;
        }

        public void SetFloat(int nameID, float value)
        {
            _values[nameID] = value;
        }
    }

    /// <summary>
    /// Each setter here drops its value, while Unity's property block keeps the values for the
    /// renderer that uses the block.
    /// </summary>
    public class MaterialPropertyBlock
    {
        public void SetFloat(int nameID, float value)
        {
        }

        public void SetFloatArray(int nameID, float[] values)
        {
        }

        public void SetVectorArray(int nameID, Vector4[] values)
        {
        }
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                // Ids count up from 1 in order of first request: the first name asked gets 1 and
                // the next new name gets 2. Unity hands out other numbers, so only the equality of
                // ids carries over.
                id = _ids[name] = _ids.Count + 1;
            }
            return id;
        }
    }

    public struct RenderParams
    {
        public Material material;
        public MaterialPropertyBlock matProps;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public int layer;

        public RenderParams(Material mat)
        {
            material = mat;
            matProps = null;
            shadowCastingMode = Rendering.ShadowCastingMode.On;
            layer = 0;
        }
    }

    public static class Graphics
    {
        public static void RenderMesh(in RenderParams rparams, Mesh mesh, int submeshIndex, Matrix4x4 objectToWorld)
        {
        }

        public static void RenderMeshInstanced<T>(in RenderParams rparams, Mesh mesh, int submeshIndex, T[] instanceData)
        {
        }
    }

    public class Renderer : Component
    {
        Material _material;

        public Material sharedMaterial;

        /// <summary>Like Unity, the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (_material == null || _material != sharedMaterial)
                {
                    _material = sharedMaterial = new Material(sharedMaterial ?? new Material());
                }
                return _material;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public float intensity;
        public float colorTemperature;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        public struct Burst
        {
            public float count;
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public void SetBurst(int index, Burst burst)
            {
                system._bursts[index] = burst;
            }
        }

        readonly Dictionary<int, Burst> _bursts = new Dictionary<int, Burst>();

        public bool isPlaying { get; private set; }

        public EmissionModule emission => new EmissionModule { system = this };

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            // Both arguments are ignored here, whereas Unity stops child systems when withChildren
            // is true and clears live particles for StopEmittingAndClear.
            isPlaying = false;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;

        /// <summary>Stays true from Play until Stop; nothing is heard.</summary>
        public bool isPlaying { get; private set; }

        /// <summary>How many sounds this source was asked to play, Play and PlayOneShot alike.</summary>
        internal int played;

        public void Play()
        {
            isPlaying = true;
            played++;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            played++;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }

    public class VolumeComponent : Object
    {
        public bool active = true;
    }

    public class VolumeProfile : Object
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = (T)components.Find(c => c is T);
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile = new VolumeProfile();
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Vignette : VolumeComponent
    {
    }

    public class Bloom : VolumeComponent
    {
    }
}

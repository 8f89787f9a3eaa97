// Stand-in for the engine's rendering, animation and particle components: values only, nothing is
// drawn or animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public Color color = Color.white;

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Texture GetTexture(string propertyName) => _textures.TryGetValue(propertyName, out var texture) ? texture : null;

        public void SetTexture(string propertyName, Texture texture) => _textures[propertyName] = texture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [System.NonSerialized] private bool _ownsMaterial;

        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    _ownsMaterial = true;
                }

                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownsMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string stateName) => name == stateName;

        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, string> _states = new Dictionary<int, string>();
        private readonly List<string> _triggers = new List<string>();
        public bool applyRootMotion;

        public Vector3 deltaPosition => Vector3.zero;

        public float GetFloat(string name) => _floats.TryGetValue(name, out var value) ? value : 0;

        public void SetFloat(string name, float value) => _floats[name] = value;

        public void SetBool(string name, bool value) => _bools[name] = value;

        public void SetTrigger(string name) => _triggers.Add(name);

        public float GetLayerWeight(int layerIndex) => _layerWeights.TryGetValue(layerIndex, out var value) ? value : 0;

        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => _states[layer < 0 ? 0 : layer] = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { name = _states.TryGetValue(layerIndex, out var state) ? state : null };
    }
}

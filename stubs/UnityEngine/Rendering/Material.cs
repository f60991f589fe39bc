// Stand-in for the Unity engine: Shader, Material and MaterialPropertyBlock. Shaders are names; materials and
// property blocks hold the values set on them, by name or by Shader.PropertyToID id.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        /// <summary>A shader of that name (the same one each time); no shader is compiled.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader) || !shader)
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }

        public static void WarmupAllShaders()
        {
        }
    }

    public class Material : Object
    {
        static readonly int MainTex = Shader.PropertyToID("_MainTex");
        static readonly int ColorId = Shader.PropertyToID("_Color");

        // Colours and vectors share their values, as in Unity; textures keep tiling in xy and offset in zw.
        Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        Dictionary<int, Vector4> textureST = new Dictionary<int, Vector4>();
        int queue = -1;
        /// <summary>The renderer this material was instantiated for by Renderer.material.</summary>
        [NonSerialized] internal Renderer owner;

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            queue = source.queue;
            vectors = new Dictionary<int, Vector4>(source.vectors);
            floats = new Dictionary<int, float>(source.floats);
            textures = new Dictionary<int, Texture>(source.textures);
            textureST = new Dictionary<int, Vector4>(source.textureST);
        }

        public Shader shader { get; set; }

        /// <summary>The shader's queue (Geometry, 2000) until set.</summary>
        public int renderQueue
        {
            get { return queue >= 0 ? queue : 2000; }
            set { queue = value; }
        }

        public Color color
        {
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset(MainTex); }
            set { SetTextureOffset(MainTex, value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale(MainTex); }
            set { SetTextureScale(MainTex, value); }
        }

        public void SetColor(int nameID, Color value) => vectors[nameID] = value;

        /// <summary>An unset colour reads white, the usual default of a shader's colour.</summary>
        public Color GetColor(int nameID)
        {
            Vector4 v;
            return vectors.TryGetValue(nameID, out v) ? (Color)v : Color.white;
        }

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        public Vector4 GetVector(int nameID)
        {
            Vector4 v;
            return vectors.TryGetValue(nameID, out v) ? v : Vector4.zero;
        }

        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID)
        {
            float v;
            return floats.TryGetValue(nameID, out v) ? v : 0f;
        }

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public Texture GetTexture(int nameID)
        {
            Texture t;
            return textures.TryGetValue(nameID, out t) ? t : null;
        }

        Vector4 ST(int nameID)
        {
            Vector4 st;
            return textureST.TryGetValue(nameID, out st) ? st : new Vector4(1f, 1f, 0f, 0f);
        }

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);

        public void SetTextureOffset(int nameID, Vector2 value)
        {
            Vector4 st = ST(nameID);
            textureST[nameID] = new Vector4(st.x, st.y, value.x, value.y);
        }

        public Vector2 GetTextureOffset(int nameID)
        {
            Vector4 st = ST(nameID);
            return new Vector2(st.z, st.w);
        }

        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);

        public void SetTextureScale(int nameID, Vector2 value)
        {
            Vector4 st = ST(nameID);
            textureST[nameID] = new Vector4(value.x, value.y, st.z, st.w);
        }

        public Vector2 GetTextureScale(int nameID)
        {
            Vector4 st = ST(nameID);
            return new Vector2(st.x, st.y);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        public Vector4 GetVector(int nameID)
        {
            Vector4 v;
            return vectors.TryGetValue(nameID, out v) ? v : Vector4.zero;
        }
    }
}

// Stand-in for UnityEngine (Unity 4.6): Material.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
            // Only _Color gets a default here, white whatever the shader; Unity takes each
            // property's default from the material's shader.
            _colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public float GetFloat(string propertyName)
        {
            float value;
            return _floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return _colors.TryGetValue(propertyName, out value) ? value : Color.clear;
        }

        public void SetColor(string propertyName, Color color)
        {
            _colors[propertyName] = color;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return _textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            _textures[propertyName] = texture;
        }
    }
}

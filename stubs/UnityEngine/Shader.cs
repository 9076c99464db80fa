// Stand-in for UnityEngine (Unity 4.6): Shader.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Loaded = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            Shader shader;
            // Any name yields a shader here, whereas Unity returns null when no shader matches.
            if (!Loaded.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                Loaded[name] = shader;
            }
            return shader;
        }
    }
}

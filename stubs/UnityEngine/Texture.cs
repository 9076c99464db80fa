// Stand-in for UnityEngine (Unity 4.6): Texture and Texture2D.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }
}

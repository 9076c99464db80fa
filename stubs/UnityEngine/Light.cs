// Stand-in for UnityEngine (Unity 4.6): Light.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Light()
        {
            color = Color.white;
        }

        public Color color { get; set; }
    }
}

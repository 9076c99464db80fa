// Stand-in for UnityEngine (Unity 4.6): Light.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Light()
        {
            color = Color.white;
            intensity = 1f;
            range = 10f;
        }

        public Color color { get; set; }
        public float intensity { get; set; }
        public float range { get; set; }
    }
}

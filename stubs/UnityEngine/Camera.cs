// Stand-in for UnityEngine (Unity 4.6): Camera.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Camera()
        {
            orthographicSize = 5f;
        }

        public float depth { get; set; }
        public float orthographicSize { get; set; }

        public static Camera main
        {
            get
            {
                foreach (Object found in FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = found as Camera;
                    if (camera != null && camera.enabled && camera.gameObject.activeInHierarchy && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Every camera is treated as orthographic with a fixed screen size, and rotation is
        /// ignored, whereas Unity also handles perspective and rotated cameras.
        /// </summary>
        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), new Vector3(0f, 0f, 1f));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width * 0.5f) * UnitsPerPixel,
                origin.y + (position.y - Screen.height * 0.5f) * UnitsPerPixel,
                origin.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3((position.x - origin.x) / UnitsPerPixel + Screen.width * 0.5f,
                (position.y - origin.y) / UnitsPerPixel + Screen.height * 0.5f,
                position.z - origin.z);
        }

        /// <summary>
        /// Draws nothing here.
        /// </summary>
        public void Render()
        {
        }
    }
}

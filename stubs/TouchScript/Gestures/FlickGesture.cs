// Stand-in for TouchScript: FlickGesture.
namespace TouchScript.Gestures
{
    /// <summary>
    /// Has no flick event or flick vector here, unlike TouchScript's FlickGesture.
    /// </summary>
    public class FlickGesture : Gesture
    {
    }
}

/*
 * Pulls a rigidbody back from its rest position with a pan gesture and launches it on release,
 * with speed proportional to the pull. StartSlingShot records the rest position and the touch
 * point. Each FixedUpdate then moves the body to the rest position plus the finger's travel,
 * capped at _maxStretch. Shoot detaches the bandages and sets the velocity, and the pull lasts
 * only while the BandageManager reports its maximum bandages attached.
 */
using UnityEngine;
using TouchScript.Gestures;

public class SlingshotHandler : MonoBehaviour
{
    public float _shootForce = 10.0f;
    public float _maxStretch = 3.0f;

    private Rigidbody _rigidBody;
    private PanGesture _panGesture;
    private BandageManager _bandageManager;

    private Vector3 _restPosition;
    private Vector3 _touchStartPosition;

    public bool IsSlinging { get; private set; }

    public bool AllowSlingshot { get; set; }

    public void StartSlingShot(Vector2 screenPosition, BandageManager bandageManager)
    {
        if (!AllowSlingshot || IsSlinging)
        {
            return;
        }

        _bandageManager = bandageManager;
        _restPosition = _rigidBody.position;
        _touchStartPosition = ScreenToWorld(screenPosition);
        IsSlinging = true;
    }

    public void Shoot()
    {
        if (!IsSlinging)
        {
            return;
        }

        IsSlinging = false;

        // The velocity points from the pulled position back to rest; pulled 2 units left with
        // force 10, the body gets 20 units per second to the right.
        Vector3 launch = (_restPosition - _rigidBody.position) * _shootForce;
        _bandageManager.DetachAll();
        _rigidBody.velocity = launch;
        _rigidBody.WakeUp();
    }

    public void CancelSlingshot()
    {
        IsSlinging = false;
        _rigidBody.WakeUp();
    }

    private Vector3 ScreenToWorld(Vector2 screenPosition)
    {
        // This is the camera's distance to the z = 0 plane; the ray is walked that far and z is
        // then forced to 0.
        float orthographicCameraZ = Vector3.Distance(Camera.main.transform.position, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0));
        Vector3 worldPosition = Camera.main.ScreenPointToRay(screenPosition).GetPoint(orthographicCameraZ);
        worldPosition.z = 0;
        return worldPosition;
    }

    protected void Awake()
    {
        AllowSlingshot = true;
        _rigidBody = rigidbody;
        _panGesture = GetComponent<PanGesture>();
    }

    protected void FixedUpdate()
    {
        if (!IsSlinging)
        {
            return;
        }

        // If bandages come off mid-pull, the shot is cancelled and the body is woken where it is,
        // not returned to rest.
        if (!_bandageManager.MaxBandagesAttached)
        {
            CancelSlingshot();
            return;
        }

        Vector3 stretch = ScreenToWorld(_panGesture.ScreenPosition) - _touchStartPosition;
        // Caps the pull length but keeps its direction; a 5-unit drag with _maxStretch 3 becomes 3
        // units the same way.
        if (stretch.magnitude > _maxStretch)
        {
            stretch.Normalize();
            stretch *= _maxStretch;
        }

        // Clearing the velocity each step keeps earlier motion from carrying the body away from
        // where MovePosition puts it.
        _rigidBody.velocity = Vector3.zero;
        _rigidBody.MovePosition(_restPosition + stretch);
    }
}

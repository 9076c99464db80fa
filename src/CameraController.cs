/*
 * Drives a camera that follows a target in the XY plane, staying ZoomDistance behind it along
 * negative Z. The target may drift off-centre up to MaxDistance, which grows linearly with zoom.
 * Two-finger pinches on the global scale gesture change the zoom, clamped to 50–100. While paused
 * with markers shown, a coroutine moves the target from level marker to level marker, and
 * unpausing returns it to the player. Awake must run before OnEnable, which relies on _trans and
 * _target.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
	public float _cameraMovementSpeed = 0.5f;
    public float _levelMarkerSwitchSeconds = 2f;
    public int _levelMarkerShowSteps = 5;
    public float _defaultLevelZoom = 80;
	
	private Transform _trans;
    private Transform _playerTrans;
    private Vector3 _pointer;
    private Transform _target;
    private LevelMarker _currentLevelMarker;
    private float _deltaTime;
    /// <summary>
    /// Real time at the previous Update, used to build _deltaTime, a frame delta that ignores time
    /// scaling.
    /// </summary>
    private float _previousRealTimeSinceStartup;
    private SphereCollider _sphereCollider;
    /// <summary>
    /// Slope and intercept mapping ZoomDistance to MaxDistance: _m = (8-3)/(100-50) = 0.1 and _c =
    /// 3 - 0.1*50 = -2, so a zoom of 80 allows 6 units of drift.
    /// </summary>
    private float _m;
    private float _c;
    
    /// <summary>
    /// Zero means no pinch baseline has been recorded yet.
    /// </summary>
    private float _prevDistance;

    private float _zoomDistanceMin = 50f;
    private float _zoomDistanceMax= 100f;
    private float _maxDistanceClose = 3f;
    private float _maxDistanceFar= 8f;
    private float _zoomSpeedMultiplier = 1f;
        
    public float DistanceToTarget
    {
        get { return Vector3.Distance(_pointer, _target.position); }
    }

    public bool IsZoomingEnabled { get; set; }

    public float ZoomDistance { get; set; }
    public float MaxDistance { get; private set; }
	
    public void SetCameraTarget(Transform target)
    {
        _target = target;
    }

    /// <summary>
    /// Each outer pass restarts at the marker closest to the player, then advances up to
    /// _levelMarkerShowSteps times with a real-time wait before each step. Reaching the last marker
    /// ends the pass early, and the next pass starts again from the closest marker if still paused.
    /// </summary>
    private IEnumerator LevelMarkerSwitch()
    {
        while (GameManager.Instance.PauseGame.IsPaused)
        {
            SetMaker(GameManager.Instance.LevelMarkerManager.GetClosestToPlayer());

            for (int i = 0; i < _levelMarkerShowSteps; i++)
            {
                yield return StartCoroutine(WaitForRealSeconds(_levelMarkerSwitchSeconds));

                if (_currentLevelMarker.IsLast)
                {
                    break;
                }

                // Pausing may end during the wait, so this is checked again before switching
                // markers.
                if (GameManager.Instance.PauseGame.IsPaused)
                {
                    SetMaker(GameManager.Instance.LevelMarkerManager.GetNext());
                }
            }
        }
    }

    private void SetMaker(LevelMarker marker)
    {
        _currentLevelMarker = marker;
        _target = _currentLevelMarker.CachedTransform;
    }

    /// <summary>
    /// Adds the real-time _deltaTime from Update after each yielded frame, so the wait can
    /// overshoot by up to one frame.
    /// </summary>
    public IEnumerator WaitForRealSeconds(float seconds)
    {
        float elapsedTime = 0f;

        while (elapsedTime < seconds)
        {
            yield return null;
            elapsedTime += _deltaTime;
        }
    }

    #region Events

    protected void Awake()
    {
        _trans = transform;
        _playerTrans = GameManager.Instance.Player.transform;
        // Camera XY taken at the player's depth.
        _pointer = new Vector3(_trans.position.x, _trans.position.y, _playerTrans.position.z);

        foreach (var col in GameManager.Instance.Player.GetComponents<SphereCollider>())
        {
            if (col.isTrigger)
            {
                _sphereCollider = col;
                break;
            }
        }

        _target = _playerTrans;
        _previousRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

    protected void OnEnable()
    {
        IsZoomingEnabled = true;
        ZoomDistance = _defaultLevelZoom;
        _trans.position = _target.position + Vector3.back * ZoomDistance;

        GameManager.Instance.GlobalScaleGesture.Scaled += OnScale;
		GameManager.Instance.PauseGame.OnPaused += OnPaused;
		GameManager.Instance.PauseGame.OnUnPaused += OnUnpaused;

        // Keeps the zoomed Z from above but snaps XY onto the player.
        _trans.position = new Vector3(_playerTrans.position.x, _playerTrans.position.y, _trans.position.z);
        _m = (_maxDistanceFar - _maxDistanceClose)/(_zoomDistanceMax - _zoomDistanceMin);
        _c = _maxDistanceClose - _m*_zoomDistanceMin;
    }

    protected void OnDisable()
    {
        GameManager.Instance.GlobalScaleGesture.Scaled -= OnScale;
		GameManager.Instance.PauseGame.OnPaused -= OnPaused;
		GameManager.Instance.PauseGame.OnUnPaused -= OnUnpaused;
    }

    private void OnScale(object sender, System.EventArgs e)
    {
        if (!IsZoomingEnabled)
        {
            return;
        }

        // Dropping below two touches clears the baseline, so the next pinch starts fresh.
        if (GameManager.Instance.GlobalScaleGesture.ActiveTouches.Count < 2)
        {
            _prevDistance = 0;
            return;
        }

        float distance = Vector3.Distance(GameManager.Instance.GlobalScaleGesture.ActiveTouches[0].Position, GameManager.Instance.GlobalScaleGesture.ActiveTouches[1].Position);

        // The first sample of a pinch only sets the baseline.
        if (_prevDistance == 0)
        {
            _prevDistance = distance;
            return;
        }

        float deltaDistance = distance - _prevDistance;

        // Spreading the fingers lowers the distance and moves the camera closer: going from 200 to
        // 210 pixels at zoom 80 gives 70.
        ZoomDistance -= deltaDistance * _zoomSpeedMultiplier;

        if (ZoomDistance < _zoomDistanceMin)
        {
            ZoomDistance = _zoomDistanceMin;
        }
        
        if (ZoomDistance > _zoomDistanceMax)
        {
            ZoomDistance = _zoomDistanceMax;
        }

        _prevDistance = distance;
    }

    private void OnPaused(bool showMarker)
    {
        if (showMarker)
        {
            StartCoroutine(LevelMarkerSwitch());
        }
    }
	
   	private void OnUnpaused()
	{
        _target = _playerTrans;
    }

    protected void Update()
	{
        float now = Time.realtimeSinceStartup;
        _deltaTime = now - _previousRealTimeSinceStartup;
        _previousRealTimeSinceStartup = now;
        // A negative delta is clamped to zero so waits never run backwards.
        if (_deltaTime < 0f)
        {
            _deltaTime = 0f;
        }

        _pointer.Set(_trans.position.x, _trans.position.y, _target.position.z);
        MaxDistance = _m*ZoomDistance + _c;

        // Camera XY projected to the target's depth. If it lies farther than MaxDistance from the
        // target, it is pulled back onto that radius along the same direction.
        var trans = new Vector3(_trans.position.x, _trans.position.y, _target.position.z);
        float distanceToPointer = Vector3.Distance(_target.position, trans);

        if (distanceToPointer > MaxDistance)
        {
            var direction = trans - _target.position;
            direction.Normalize();
            trans = _target.position + direction*MaxDistance;
		}

        // The easing step uses scaled Time.deltaTime, unlike the marker waits.
        _trans.position = Vector3.Lerp(_trans.position, trans + Vector3.back * ZoomDistance, _cameraMovementSpeed * Time.deltaTime);
        // The radius is 1.5 at minimum zoom and about 4.24 at zoom 100, since 1.5*2^1.5 ≈ 4.24.
        _sphereCollider.radius = 1.5f*Mathf.Pow(ZoomDistance/_zoomDistanceMin, 1.5f);
    }


    #endregion
	
}

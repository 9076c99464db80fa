/*
 * Routes touch gestures to the player's sibling components. Global taps shoot a new bandage. A pan
 * that starts on the player begins a slingshot, but only once the bandage manager reports its
 * maximum attached, and finishing the pan fires it. Global pans cut bandages along consecutive
 * screen segments. Awake must cache the components before OnEnable subscribes, and
 * `_enableActions` decides whether the tap handler is attached.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

public class ActionManager : MonoBehaviour
{
    /// <summary>
    /// Read by OnEnable to decide whether to subscribe taps, and kept in step with that
    /// subscription by EnableActions.
    /// </summary>
    public bool _enableActions = true;

    private PanGesture _playerPanGesture;

    private Transform _trans;

    private BandageManager _bandageManager;
    private SlingshotHandler _slingshotHandler;
    private ShowPlayer _showPlayer;
    private BandageCutter _bandageCutter;

    public BandageManager BandageManager
    {
        get { return _bandageManager; }
    }

    public SlingshotHandler SlingshotHandler
    {
        get { return _slingshotHandler; }
    }

    public ShowPlayer ShowPlayer
    {
        get { return _showPlayer; }
    }

    public void EnableActions(bool enable)
    {
        // Without this check, calling EnableActions(true) twice would add OnTap twice, and one tap
        // would then shoot two bandages.
        if (enable == _enableActions) return;
        _enableActions = enable;

        if (enable)
        {
            GameManager.Instance.GlobalTapGesture.Tapped += OnTap;
        }
        else
        {
            GameManager.Instance.GlobalTapGesture.Tapped -= OnTap;
        }
    }

    protected void Awake()
    {
        _trans = transform;
        _bandageManager = GetComponent<BandageManager>();
        _slingshotHandler = GetComponent<SlingshotHandler>();
        _showPlayer = GetComponent<ShowPlayer>();

        _playerPanGesture = GetComponent<PanGesture>();
        _bandageCutter = GetComponent<BandageCutter>();
    }

    protected void OnEnable()
    {
        if (_enableActions)
        {
            GameManager.Instance.GlobalTapGesture.Tapped += OnTap;
        }
        _playerPanGesture.PanStarted += OnPanStarted;
        _playerPanGesture.PanCompleted += OnPanComplete;

        GameManager.Instance.GlobalPanGesture.PanStarted += OnCutStart;
        GameManager.Instance.GlobalPanGesture.Panned += OnCutMove;
    }

    protected void OnDisable()
    {
        // Taps are unsubscribed whatever `_enableActions` says; removing a handler that was never
        // added has no effect.
        GameManager.Instance.GlobalTapGesture.Tapped -= OnTap;
        _playerPanGesture.PanStarted -= OnPanStarted;
        _playerPanGesture.PanCompleted -= OnPanComplete;

        GameManager.Instance.GlobalPanGesture.PanStarted -= OnCutStart;
        GameManager.Instance.GlobalPanGesture.Panned -= OnCutMove;
    }

    protected void FixedUpdate()
    {
        Vector3 newPos = _trans.position;
        // Pins the player to the z = 0 plane every physics step, the same plane Bandage projects
        // taps onto.
        newPos.Set(_trans.position.x, _trans.position.y, 0);
        _trans.position = newPos;
    }

    protected void OnTap(object sender, EventArgs e)
    {
        // Taps are ignored during a sling, so no bandage is added mid-pull.
        if (_slingshotHandler.IsSlinging)
        {
            return;
        }

        _bandageManager.ShootNewBandage(GameManager.Instance.GlobalTapGesture.ScreenPosition);
    }

    private void OnPanStarted(object sender, EventArgs e)
    {
        if (_bandageManager.MaxBandagesAttached)
        {
            _slingshotHandler.StartSlingShot(_playerPanGesture.ScreenPosition, _bandageManager);
            // Listens for detaches only while slinging, so losing a bandage mid-pull cancels the
            // shot.
            _bandageManager.OnBandageDetached += OnBandageDetached;
        }
    }

    private void OnPanComplete(object sender, EventArgs e)
    {
        if (_slingshotHandler.IsSlinging)
        {
            // The listener is removed before Shoot, so detaches from here on no longer cancel the
            // sling.
            _bandageManager.OnBandageDetached -= OnBandageDetached;
            _slingshotHandler.Shoot();
        }
    }

    protected void OnBandageDetached(Bandage bandage)
    {
        if (_slingshotHandler.IsSlinging)
        {
            // The handler removes itself, so it cancels at most once per sling.
            _bandageManager.OnBandageDetached -= OnBandageDetached;
            _slingshotHandler.CancelSlingshot();
        }
    }

    private void OnSlingRelease()
    {
        _bandageManager.DetachAll();
    }

    private Vector2 _cutStartPos;
    private Vector2 _cutEndPos;

    //Cut functions
    private void OnCutStart(object sender, EventArgs e)
    {
        _cutStartPos = GameManager.Instance.GlobalPanGesture.ScreenPosition;
    }
    private void OnCutMove(object sender, EventArgs e)
    {
        _cutEndPos = GameManager.Instance.GlobalPanGesture.ScreenPosition;
        // Each move cuts from the last point to the current one, then advances the start. For
        // example, a pan through (0,0), (10,0), (20,5) cuts (0,0)-(10,0) and then (10,0)-(20,5).
        _bandageCutter.Cut(_cutStartPos, _cutEndPos);
        _cutStartPos = _cutEndPos;
    }
}

/*
 * Makes this object trail the player at an 8-unit z offset. Its speed eases up while it is farther
 * than _gapDistance and down otherwise. While anything on the avoidance layers lies within
 * _avoidanceRadius, it backs away along -z instead.
 */
using UnityEngine;

public class MaduFollow : MonoBehaviour
{
    private Vector3 _maduOffsetVector = new Vector3(0, 0, -8f);

    public Vector3 MaduOffsetVector
    {
        get { return _maduOffsetVector; }
    }

    public float _followSpeed = 16f;
    public float _gapDistance = 10f;
    public float _stopDistance = 5f;

    private Transform _playerTrans;
    private Transform _trans;
    public LayerMask _avoidanceLayerMask;
    public float _avoidanceRadius = 2f;

    private float _currentFollowSpeed;
    private float _velocityChange;

    void Update()
    {
        Vector3 followPos = _playerTrans.position + _maduOffsetVector;
        // Distance is measured with z flattened to the player's, so only x and y separation
        // decides whether it speeds up or slows down.
        Vector3 maduFlatDist = new Vector3(_trans.position.x, _trans.position.y, _playerTrans.position.z);

        float dist = Vector3.Distance(maduFlatDist, _playerTrans.position);
        if (dist > _gapDistance)
        {
            _currentFollowSpeed += _velocityChange * Time.deltaTime;
        }
        else
        {
            _currentFollowSpeed -= _velocityChange * Time.deltaTime;
        }

        if (_currentFollowSpeed < 0)
        {
            _currentFollowSpeed = 0;
        }
        if (_currentFollowSpeed > _followSpeed)
        {
            _currentFollowSpeed = _followSpeed;
        }

        if (!Physics.CheckSphere(_trans.position, _avoidanceRadius, _avoidanceLayerMask))
        {
            _trans.position = Vector3.MoveTowards(_trans.position, followPos, _currentFollowSpeed * Time.deltaTime);
        }
        else
        {
            _trans.position = Vector3.MoveTowards(_trans.position, _trans.position + (Vector3.back * 10), _currentFollowSpeed * Time.deltaTime);
        }
    }

    protected void Awake()
    {
        _playerTrans = GameManager.Instance.Player.transform;
        _trans = transform;

        float a = _gapDistance - _stopDistance;
        // From v² = 2ad: with the defaults, 16² / (2 × 5) = 25.6 units/s², so full speed drops to
        // zero over the 5 units between the gap and stop distances.
        _velocityChange = _followSpeed*_followSpeed / (2*a);
    }

    protected void OnEnable()
    {
        // Awake has already cached _playerTrans. Starts 5 units above the player while keeping its
        // own z.
        _trans.position = new Vector3(_playerTrans.position.x, _playerTrans.position.y + 5, _trans.position.z);
    }
}

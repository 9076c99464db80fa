/*
 * Spins this object about its vertical axis at _speed degrees per second, measured in real time,
 * so the turn keeps going even when Time.timeScale is zero.
 */
using UnityEngine;

public class StoreCharactersRotate : MonoBehaviour {
    private float _deltaTime;
    private float _previousRealTimeSinceStartup;
    private Transform _trans;
    public float _speed = 70.0f;
    void Awake() {
        _previousRealTimeSinceStartup = Time.realtimeSinceStartup;
        _trans = transform;
    }
    void Update() {
        float tt = Time.realtimeSinceStartup;
        _deltaTime = tt - _previousRealTimeSinceStartup;
         _previousRealTimeSinceStartup = tt;
         // A negative gap is clamped to zero so the object never turns backward.
         if(_deltaTime < 0.0f) {
             _deltaTime = 0.0f;
         }
         _trans.Rotate(Vector3.up * _speed * _deltaTime );
    }
}

/*
 * Drives a physics cart that starts rolling when something on a chosen layer hits it and stops
 * once its wheel slows down. A hit makes the wheel rigidbody dynamic, blocks the slingshot, plays
 * a sound and records the hitter's Bandage. FixedUpdate then watches the wheel's speed. When the
 * cart stops it freezes both bodies, detaches the recorded bandages and allows the slingshot
 * again. It then either destroys itself or, if respawn is set, waits, fades out, moves both bodies
 * back to their start positions and fades in. The fade callbacks set flags that FixedUpdate reads,
 * so the reset steps run in physics frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cart : MonoBehaviour
{
    public LayerMask _layer;
    public GameObject _cart;
    public GameObject _wheel;
    public bool _respawn = false;
    public float _respawnTimer = 0.0f;

    public bool IsMoving { get; private set;}

    private Vector3 _wheelOriginalPosition;
    private Vector3 _cartOriginalPosition;
    private Rigidbody _wheelRigidBody;
    private Rigidbody _cartRigidBody;
    private AnimateObject _animateObject;
    /// <summary>
    /// Starts at -1 so the stop test cannot pass on the first physics frame after a hit, because no
    /// speed is below -1.
    /// </summary>
    private float _previousVelocity = -1;
    /// <summary>
    /// Bandages that hit the cart. They are detached when the cart stops, and entries that are null
    /// by then are skipped.
    /// </summary>
    private List<Bandage> _bandagesAttached;
    /// <summary>
    /// Set by the fade callbacks and cleared by FixedUpdate, which does the reset steps once per
    /// fade.
    /// </summary>
    private bool _fadeOutDone = false;
    private bool _fadeInDone = false;

    IEnumerator Respawn()
    {
        yield return new WaitForSeconds(_respawnTimer);
        // Only the fade-out starts here. FixedUpdate sees _fadeOutDone and carries out the rest of
        // the reset.
        _animateObject.DoFadeOut(() => {_fadeOutDone = true; });
    }   

    protected void Awake()
    {
        _bandagesAttached = new List<Bandage>();
        _animateObject = GetComponent<AnimateObject>();
    }

    protected void OnEnable()
    {
        if (_cart == null)
        {
            Debug.LogError(string.Format("Cart {0} has no cart object set! Disabling...", this.name));
            gameObject.SetActive(false);
            return;
        }

        if (_wheel == null)
        {
            Debug.LogError(string.Format("Cart {0} has no wheel object set! Disabling...", this.name));
            gameObject.SetActive(false);
            return;
        }
        // The start positions are recorded on every enable, so a respawn returns the bodies to
        // where they were when the component was last enabled.
        _cartRigidBody = _cart.rigidbody;
        _wheelRigidBody = _wheel.rigidbody; 
        _wheelOriginalPosition = _wheelRigidBody.position;
        _cartOriginalPosition = _cartRigidBody.position;

        // Replaces any collision handler already on the cart's OnCollider instead of adding to it.
        _cart.GetComponent<OnCollider>().OnEnter = OnCartColliderEnter;
    }

    private void OnCartColliderEnter(Collision collision)
    {
        // Turns the layer index into its bit. For example, layer 8 becomes 1 << 8 = 256, which
        // matches only if bit 8 of the mask is set. A mask of -1 has every bit set and accepts any
        // layer.
        int objectLayer = 1 << collision.gameObject.layer;
        if (_layer == -1 || (objectLayer & _layer.value) != 0)
        {
            GameManager.Instance.ActionManager.SlingshotHandler.AllowSlingshot = false;
            _wheelRigidBody.isKinematic = false;
            _wheelRigidBody.WakeUp();
            IsMoving = true;
            _animateObject.PlaySoundEffect();
            _bandagesAttached.Add(collision.transform.GetComponentInParent<Bandage>());
        }
    }

    protected void FixedUpdate()
    {
        if (IsMoving)
        {
            float currentVelocity = _wheelRigidBody.velocity.magnitude;
            // The wheel counts as stopped only if its speed is both falling and under 0.5. For
            // example, 0.45 followed by 0.4 stops the cart, but 0.3 followed by 0.4 keeps it
            // moving.
            if (currentVelocity < _previousVelocity && currentVelocity < 0.5f)
            {
                IsMoving = false;
                _previousVelocity = -1;
                _wheelRigidBody.isKinematic = true;
                _cartRigidBody.isKinematic = true;
                _animateObject.StopSoundEffect();
                foreach (var bandage in _bandagesAttached)
                {
                    if (bandage != null)
                    {
                        GameManager.Instance.ActionManager.BandageManager.Detach(bandage);
                    }
                }
                
                GameManager.Instance.ActionManager.SlingshotHandler.AllowSlingshot = true;

                if (_respawn)
                {
                    StartCoroutine(Respawn());
                }
                else
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                _previousVelocity = currentVelocity;
            }
            
        }
        else
        {
            // Runs while the cart is idle. The positions are set through the transforms while both
            // bodies are still kinematic from the stop.
            if (_fadeOutDone)
            {
                _fadeOutDone = false;
                _wheelRigidBody.transform.position = _wheelOriginalPosition;
                _cartRigidBody.transform.position = _cartOriginalPosition;

                _animateObject.DoFadeIn(() => { _fadeInDone = true; });
            }

            if (_fadeInDone)
            {
                _fadeInDone = false; 
                // Only the cart body becomes dynamic again here. The wheel stays kinematic until
                // the next qualifying hit.
                _cartRigidBody.isKinematic = false;
                _cartRigidBody.WakeUp();
            }
        }
    }
}

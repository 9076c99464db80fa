/*
 * Moves a particle effect to follow the camera's x and y at the player's z, after starting it on
 * enable or through SetEffect.
 */
using UnityEngine;

public class LevelWideEffect : MonoBehaviour
{
    public ParticleSystem _sceneEffect;
    
    private Transform _cameraTrans;
    private Transform _sceneEffectTrans;
    private Transform _playerTrans;

    public void SetEffect(ParticleSystem sceneEffect)
    {
        _sceneEffect = sceneEffect;
        // Caches the transform; Update does nothing until this is set.
        _sceneEffectTrans = _sceneEffect.transform;
        // Play(true) also starts child particle systems.
        _sceneEffect.Play(true);
    }

    #region Event methods

    protected void Awake()
    {
        _cameraTrans = GameManager.Instance.MainGameCamera.transform;
        _playerTrans = GameManager.Instance.Player.transform;
    }

    protected void OnEnable()
    {
        if (_sceneEffect == null)
        {
            Debug.LogWarning("Scene effect is missing. Are you sure you don't want the pretty particles all over your scene?");
            return;
        }

        SetEffect(_sceneEffect);
    }

    protected void Update()
    {
        if (_sceneEffectTrans == null)
        {
            return;
        }

        // A camera at (3,5,-10) and a player at z 0 place the effect at (3,5,0).
        _sceneEffectTrans.position = new Vector3(_cameraTrans.position.x, _cameraTrans.position.y, _playerTrans.position.z);
    }

    #endregion
}

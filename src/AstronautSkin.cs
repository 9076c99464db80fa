/*
 * Gives the astronaut skin its extras. In gameplay it adds an infinite feather-fall powerup to the
 * player and attaches the gameplay UFO to the GameManager's Madu. In display-only mode it builds
 * the store UFO on the given madu instead. Either way the UFO sits at the madu's
 * "ItemEquipmentLocationCentre" child, the madu's Lamp child is hidden, and a coroutine keeps
 * blending the UFO light toward random colours. Removal clears the flag that ends that coroutine,
 * destroys the UFO and shows the lamp again. Outside display mode, removal also destroys the
 * feather-fall powerup.
 */
using System.Collections;
using UnityEngine;

public class AstronautSkin : SkinBase
{
    #region Constants
    const string LAMP = "Lamp";
    #endregion

    #region Public Variables
    public GameObject _maduUfoPrefab;
    public GameObject _maduUfoStorePrefab;
    #endregion

    #region Private Variables
    /// <summary>
    /// Set on every apply, so remove restores the lamp that the latest apply hid.
    /// </summary>
    private Transform _maduLamp;
    private GameObject _maduUfoInstance;
    /// <summary>
    /// Loop condition for ChangeUfoLightColor; it is set true on apply and false on remove.
    /// </summary>
    private bool _changeLights;
    private Light _ufoLight;
    #endregion

    #region Private Methods
    protected override void ApplySkinExtra()
    {
        ApplySkinExtra(null, null, false);
    }

    protected override void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly)
    {
        if (!skinDisplayOnly)
        {
            AddFeatherFallPowerup();
            _maduUfoInstance = Instantiate(_maduUfoPrefab) as GameObject;
            _maduLamp = GameManager.Instance.Madu.FindChild(LAMP).transform;
        }
        else
        {
            _maduUfoInstance = Instantiate(_maduUfoStorePrefab) as GameObject;
            // Display-only calls must pass a non-null madu, because the lamp is looked up on it
            // here.
            _maduLamp = madu.FindChild(LAMP).transform;
        }

        Transform ufoTrans = _maduUfoInstance.transform;

        //if there is no normal madu in the scene
        if (madu == null)
        {
            ufoTrans.parent = GameManager.Instance.Madu.FindChildByTag("ItemEquipmentLocationCentre").transform;
        }
        else
        {
            ufoTrans.parent = madu.FindChildByTag("ItemEquipmentLocationCentre").transform;
            // The scale is reset to 1 only under a passed-in madu; under the GameManager's Madu
            // the prefab's own scale is kept.
            ufoTrans.localScale = new Vector3(1f, 1f, 1f);
        }

        ufoTrans.localPosition = Vector3.zero;

        _ufoLight = _maduUfoInstance.GetComponentInChildren<Light>();

        HideMaduLamp(_maduLamp);

        _changeLights = true;
        StartCoroutine(ChangeUfoLightColor());
    }

    protected override void RemoveSkinExtra()
    {
        RemoveSkinExtra(false);
    }

    protected override void RemoveSkinExtra(bool skinDisplayOnly)
    {
        // The flag is cleared before the UFO is destroyed. On its next step the coroutine checks
        // the flag first (short-circuit), so it stops without touching the destroyed light.
        _changeLights = false;
        Destroy(_maduUfoInstance);
        ShowMaduLamp(_maduLamp);

        if (!skinDisplayOnly)
        {
            // if player already had the powerup, remove it
            FeatherFallPowerup featherFallPowerup = GameManager.Instance.Player.GetComponent<FeatherFallPowerup>();
            if (featherFallPowerup != null)
            {
                featherFallPowerup.DestroyPowerup();
            }
        }
    }

    IEnumerator ChangeUfoLightColor()
    {
        while (_changeLights)
        {
            Color randomColor = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));

            // Blends toward one random target until the light reaches it or removal clears the
            // flag, then the outer loop picks a new target.
            while (_changeLights && _ufoLight.color != randomColor)
            {
                // Each step closes a deltaTime-sized fraction of the remaining gap; for example, a
                // deltaTime of 0.02 moves the colour 2% closer.
                _ufoLight.color = Color.Lerp(_ufoLight.color, randomColor, Time.deltaTime);
                yield return new WaitForFixedUpdate();
            }
        }
    }

    void AddFeatherFallPowerup()
    {
        FeatherFallPowerup featherFallPowerup = GameManager.Instance.Player.AddComponent<FeatherFallPowerup>();
        featherFallPowerup._makeInfinite = true;
        featherFallPowerup.StartPowerup();
    }

    void ShowMaduLamp(Transform maduLamp)
    {
        maduLamp.GetComponent<MeshRenderer>().enabled = true;
        maduLamp.GetComponent<CapsuleCollider>().enabled = true;

        // Enumerating a Transform visits only its direct children, so deeper descendants follow
        // their parent's active state.
        foreach (Transform trans in maduLamp)
        {
            trans.gameObject.SetActive(true);
        }
    }

    void HideMaduLamp(Transform maduLamp)
    {
        maduLamp.GetComponent<MeshRenderer>().enabled = false;
        maduLamp.GetComponent<CapsuleCollider>().enabled = false;

        foreach (Transform trans in maduLamp)
        {
            trans.gameObject.SetActive(false);
        }
    }
    #endregion
}

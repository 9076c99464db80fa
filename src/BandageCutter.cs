/*
 * Turns a screen-space flick into a cut. Both flick ends are projected onto the z = 0 plane, and a
 * coroutine scatters particle effects along the flick. Every bandage whose segment from its end
 * point to the player crosses the flick is detached through the BandageManager. OnEnable must run
 * before Cut, because it caches that manager and uses this object's transform as the player.
 */
using UnityEngine;
using System.Collections;

public class BandageCutter : MonoBehaviour
{
    public GameObject _cutEffectPrefab;

    private BandageManager _bandageMan;
    private Transform _playerTrans;

    /// <summary>
    /// -1 means the effect lifetime has not been measured yet; SpawnCutEffects fills it in once,
    /// from the first effect it spawns.
    /// </summary>
    private float _destroyDuration = -1f;

    public void Cut(Vector2 flickStart, Vector2 flickEnd)
    {
        // Distance from the camera to its projection on z = 0. With the camera at z = -10, rays
        // are sampled 10 units out, and z is then forced to 0.
        float orthographicCameraZ = Vector3.Distance(Camera.main.transform.position, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0));
        Vector3 flickStartInWorldSpace = Camera.main.ScreenPointToRay(flickStart).GetPoint(orthographicCameraZ);
        flickStartInWorldSpace.z = 0;
        Vector3 flickEndInWorldSpace = Camera.main.ScreenPointToRay(flickEnd).GetPoint(orthographicCameraZ);
        flickEndInWorldSpace.z = 0;

        StartCoroutine(SpawnCutEffects(flickStartInWorldSpace, flickEndInWorldSpace));

        foreach (Bandage bandage in _bandageMan.GetAttachedBandages())
        {
            // Null entries are only logged and skipped.
            if(bandage == null) Debug.LogWarning("Bandage destroyed, next...");
            else if (FasterLineSegmentIntersection(bandage.EndPoint.position, _playerTrans.position, flickStartInWorldSpace, flickEndInWorldSpace))
            {
                _bandageMan.Detach(bandage);
            }
        }
        
        if (_bandageMan.PickupBandage != null)
        {
            if (FasterLineSegmentIntersection(_bandageMan.PickupBandage.EndPoint.position, GameManager.Instance.Player.transform.position, flickStartInWorldSpace, flickEndInWorldSpace))
            {
                _bandageMan.Detach(_bandageMan.PickupBandage);
            }
        }
    }

    /// <summary>
    /// Each frame moves 10% of the remaining way toward end and spawns an effect, stopping once
    /// within 0.1 units; a 5-unit flick gives 38 effects, since 5 × 0.9^38 ≈ 0.09.
    /// </summary>
    private IEnumerator SpawnCutEffects(Vector3 start, Vector3 end)
    {
        Vector3 currentPos = start;
        while (Vector3.Distance(currentPos, end) > 0.1f)
        {
            currentPos = Vector3.Lerp(currentPos, end, 0.1f);
            GameObject cutEffectInstance = Instantiate(_cutEffectPrefab) as GameObject;
            cutEffectInstance.transform.position = currentPos;

            if (_destroyDuration == -1)
            {
                _destroyDuration = cutEffectInstance.GetComponent<ParticleSystem>().duration + 0.1f;
            }

            Destroy(cutEffectInstance, _destroyDuration);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Tests whether segment p1–p2 crosses segment p3–p4 without dividing. z/m and c/m are the
    /// positions along each segment and must each lie in [0, 1], so the bounds flip with the sign
    /// of m. Parallel segments (m == 0) count as no hit.
    /// </summary>
    private static bool FasterLineSegmentIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        Vector2 p1_p2 = p2 - p1;
        Vector2 p3_p4 = p3 - p4;
        Vector2 p1_p3 = p1 - p3;

        var z = p3_p4.y * p1_p3.x - p3_p4.x * p1_p3.y;
        var m = (p1_p2.y * p3_p4.x - p1_p2.x * p3_p4.y);
        var c = p1_p2.x * p1_p3.y - p1_p2.y * p1_p3.x;

        var t = m;
        var VALUE = true;

        if ((m == 0) || (t == 0)) VALUE = false;
        else
        {
            if (m > 0)
            {
                if ((z < 0) || (z > m)) VALUE = false;
            }
            else
                if ((z > 0) || (z < m)) VALUE = false;
            if ((VALUE) && (t > 0))
            {
                if ((c < 0) || (c > t)) VALUE = false;
            }
            else
                if ((c > 0) || (c < t)) VALUE = false;
        }

        return VALUE;
    }

    protected void OnEnable()
    {
        _playerTrans = transform;
        _bandageMan = GetComponent<BandageManager>();
    }
}

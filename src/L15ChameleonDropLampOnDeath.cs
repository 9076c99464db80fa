/*
 * When the referenced enemy dies, removes this object's collision-hit, rope, line renderer and
 * hinge joint components, then activates every listed door.
 */
using UnityEngine;
using System.Collections.Generic;

public class L15ChameleonDropLampOnDeath : MonoBehaviour
{
    public EnemyHitPoints _enemyHitPoints;
    public List<AnimatedActivatableObject> _doorsToOpen;
    
    protected void OnEnable()
    {
        // The subscription in OnEnable is paired with the removal in OnDisable, so a disabled
        // object does not react to the death.
        _enemyHitPoints.OnEnemyDeath += OnBossDeath;
    }

    protected void OnDisable()
    {
        _enemyHitPoints.OnEnemyDeath -= OnBossDeath;
    }

    private void OnBossDeath()
    {
        Destroy(GetComponent<HitOtherOnCollide>());
        Destroy(GetComponent<DrawRope>());
        Destroy(GetComponent<LineRenderer>());
        Destroy(GetComponent<HingeJoint>());

        foreach (var item in _doorsToOpen)
        {
            item.Activate();
        }
    }
}

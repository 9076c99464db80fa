/*
 * Spawns copies of a prefab at this object's position at a fixed interval for as long as the
 * object stays activated. Activate starts one spawning coroutine, and _isSpawning keeps repeated
 * activations from running parallel loops. DeactivateNow only clears IsActivated, so the loop ends
 * after its current wait. Each spawned copy can have its countdown started and can be scheduled
 * for destruction.
 */
using UnityEngine;
using System.Collections;

public class ActivatableSpawnableObject : ActivatableObject
{
    [System.Serializable]
    public class SpawnObject
    {
        public GameObject spawnableObject;
        /// <summary>
        /// Countdown in seconds handed to a spawned ActivatableTimedObject; zero leaves the spawned
        /// copy's timer untouched.
        /// </summary>
        public int timedObjectTimer;
    }

    public float _frequency;
    public SpawnObject _spawnableObject;
    public bool _destroysObject;
    public float _destroyAfter;

    private bool _isSpawning;

    public override void Activate()
    {
        IsActivated = true;

        // Double Invoke check!
        StartCoroutine(SpawnCoroutine());

        if (_autoDeactivate)
        {
            Deactivate();
        }
    }

    private string ErrorChecks()
    {
        if (_spawnableObject == null || _spawnableObject.spawnableObject == null)
        {
            return string.Format("Spawnable Object Prefab is not assigned on {0}.", gameObject.name);
        }
        // A zero interval would make WaitForSeconds resume on the next frame, spawning roughly one
        // copy per frame.
        if (_frequency == 0)
        {
            return string.Format("Spawnable Object frequency is not assigned on {0}.", gameObject.name);
        }
        return string.Empty;
    }

    protected override void DeactivateNow()
    {
        IsActivated = false;
    }

    private IEnumerator SpawnCoroutine()
    {
        if (_isSpawning)
        {
            yield break;
        }

        _isSpawning = true;

        // IsActivated is checked only after each wait, so a deactivation during the wait ends the
        // loop without spawning another copy.
        while (IsActivated)
        {
            var _spawnableObjectInstance = (Instantiate(_spawnableObject.spawnableObject) as GameObject).transform;
            _spawnableObjectInstance.position = transform.position;

            if (_spawnableObject.timedObjectTimer != 0 && _spawnableObjectInstance.GetComponent<ActivatableTimedObject>())
            {
                _spawnableObjectInstance.GetComponent<ActivatableTimedObject>().Time = _spawnableObject.timedObjectTimer;
                _spawnableObjectInstance.GetComponent<ActivatableTimedObject>().Activate();
            }

            if (_destroysObject)
            {
                Destroy(_spawnableObjectInstance.gameObject, _destroyAfter);
            }

            yield return new WaitForSeconds(_frequency);
        }

        _isSpawning = false;
    }

    protected void OnEnable()
    {
        if (ErrorChecks().Length > 0)
        {
            Debug.LogError(ErrorChecks());
        }

        // Coroutines stop when the GameObject is deactivated, which could leave _isSpawning stuck
        // at true; clearing it here lets Activate start a fresh loop.
        _isSpawning = false;
        if (IsActivated)
        {
            Activate();
        }
        else
        {
            DeactivateNow();
        }
    }
}

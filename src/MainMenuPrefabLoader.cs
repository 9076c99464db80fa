/*
 * Spawns one menu backdrop prefab, chosen by the first unlocked world in the order SnowyCity,
 * IceCaves, CityOfTheDead, WaterCaves, RockyCaves, with _temple as the fallback. Awake creates the
 * first instance; UpdateMenu destroys the current one and chooses again. The stored reference is
 * the only handle to the live copy.
 */
using UnityEngine;

public class MainMenuPrefabLoader : MonoBehaviour
{
    public GameObject _temple;
    public GameObject _rockyCave;
    public GameObject _UnderwaterCave;
    public GameObject _cityOfTheDead;
    public GameObject _iceCaves;
    public GameObject _snowCity;

    private Object _instantiatedPrefab;

    public void UpdateMenu()
    {
        // Destroy is deferred to the end of the frame, so the old and the new backdrop briefly
        // exist together.
        Destroy(_instantiatedPrefab);

        // The order decides the result: with both SnowyCity and RockyCaves unlocked, only
        // _snowCity is spawned.
        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.SnowyCity))
        {
            _instantiatedPrefab = Instantiate(_snowCity);
        }
        else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.IceCaves))
        {
            _instantiatedPrefab = Instantiate(_iceCaves);
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.CityOfTheDead))
        {
            _instantiatedPrefab = Instantiate(_cityOfTheDead);
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.WaterCaves))
        {
            _instantiatedPrefab = Instantiate(_UnderwaterCave);
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.RockyCaves))
        {
            _instantiatedPrefab = Instantiate(_rockyCave);
        }
        else
        {
            _instantiatedPrefab = Instantiate(_temple);
        }
    }

    /// <summary>
    /// Same selection as UpdateMenu, but there is nothing to destroy yet; DataManager.Instance must
    /// already exist when this Awake runs.
    /// </summary>
    protected void Awake()
    {
        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.SnowyCity))
        {
            _instantiatedPrefab = Instantiate(_snowCity);
        }
        else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.IceCaves))
        {
            _instantiatedPrefab = Instantiate(_iceCaves);
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.CityOfTheDead))
        {
            _instantiatedPrefab = Instantiate(_cityOfTheDead);
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.WaterCaves))
        {
            _instantiatedPrefab = Instantiate(_UnderwaterCave);
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.RockyCaves))
        {
            _instantiatedPrefab = Instantiate(_rockyCave);
        }
        else
        {
            // Reached only when none of the five checked worlds is unlocked.
            _instantiatedPrefab = Instantiate(_temple);
        }
    }
}

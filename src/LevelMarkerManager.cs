using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the level markers in the order the camera tours them, from the start of the level to its end.
/// </summary>
public class LevelMarkerManager : MonoBehaviour
{
	public List<LevelMarker> _levelMarkers;

	private int _currentIndex;

	public LevelMarker GetClosestToPlayer()
	{
		Transform player = GameManager.Instance.Player.transform;

		float closestDistance = float.MaxValue;
		for (int i = 0; i < _levelMarkers.Count; i++)
		{
			float distance = Vector3.Distance(player.position, _levelMarkers[i].CachedTransform.position);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				_currentIndex = i;
			}
		}

		return _levelMarkers[_currentIndex];
	}

	public LevelMarker GetNext()
	{
		if (_currentIndex < _levelMarkers.Count - 1)
		{
			_currentIndex++;
		}

		return _levelMarkers[_currentIndex];
	}

	protected void OnEnable()
	{
		if (_levelMarkers == null || _levelMarkers.Count == 0)
		{
			Debug.LogError(string.Format("LevelMarkerManager: Level markers cannot be empty in gameObject {0}.", gameObject.name));
			return;
		}

		_levelMarkers[_levelMarkers.Count - 1].IsLast = true;
	}
}

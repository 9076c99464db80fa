using UnityEngine;

/// <summary>
/// A point of a level the camera shows while the game is paused.
/// </summary>
public class LevelMarker : MonoBehaviour
{
	private Transform _cachedTransform;

	public bool IsLast { get; set; }

	public Transform CachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}

			return _cachedTransform;
		}
	}
}

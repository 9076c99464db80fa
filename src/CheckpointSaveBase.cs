/*
 * Base for components that snapshot state when any checkpoint activates and restore it when the
 * player respawns at one; subclasses supply the store and load steps.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CheckpointSaveBase : MonoBehaviour
{
	private List<Checkpoint> _checkPoints;

	protected void Awake()
	{
		_checkPoints = new List<Checkpoint>(FindObjectsOfType<Checkpoint>());
		// With no checkpoints the component disables itself and subscribes to nothing; the empty
		// list keeps OnDestroy's loop harmless.
		if (_checkPoints.Count == 0)
		{
			enabled = false;
			return;
		}

		foreach (Checkpoint checkPoint in _checkPoints)
		{
			checkPoint.OnActivated += OnCheckpointActivated;
			checkPoint.OnPlayerRespawn += OnPlayerCheckpointRespaw;
		}

		StorePropertiesOnAwake();
	}

	protected void OnDestroy()
	{
		foreach (Checkpoint checkPoint in _checkPoints)
		{
			checkPoint.OnActivated -= OnCheckpointActivated;
			checkPoint.OnPlayerRespawn -= OnPlayerCheckpointRespaw;
		}

	}
	
	private void OnCheckpointActivated(Checkpoint checkpoint)
	{
		StorePropertiesOnActivate();
	}

	private void OnPlayerCheckpointRespaw(Checkpoint checkpoint)
	{
		LoadProperties();
	}
	
	protected abstract void StorePropertiesOnAwake();

	protected abstract void StorePropertiesOnActivate();

	protected abstract void LoadProperties();

}

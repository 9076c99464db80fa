/*
 * Contract for tutorial steps, which raise OnStepCompleted when their condition is met.
 */
using System;
using UnityEngine;
public abstract class TutorialElementBase : MonoBehaviour {

	public Action OnStepCompleted = null;

	public abstract void Activate();

	public abstract void Deactivate();

	public abstract void TutorialStepComplete();
}

/*
 * Fades in its child label when enabled and destroys itself 0.1 s after the fade ends. SetMessage
 * needs OnEnable to have run first.
 */
using UnityEngine;

public class UIMessageHandler : MonoBehaviour 
{
	private UILabel		_text;

	public void SetMessage(string message)
	{
		_text.text = message;
	}

	protected void OnEnable ()
	{
		GameObject go = transform.gameObject;
		_text = go.GetComponentInChildren<UILabel>();
		TweenAlpha alpha = go.GetComponentInChildren<TweenAlpha>();
		alpha.PlayForward();
		Destroy(go, alpha.duration + 0.1f);
	}
}

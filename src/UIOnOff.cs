/*
 * Treats a UISlider as an on/off switch. Value maps the slider's float to a bool and back, and
 * CheckOnOff shows either the on label or the off label to match.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UISlider))]
public class UIOnOff : MonoBehaviour
{
	public UILabel _on;
	public UILabel _off;
	
	private UISlider _toggleSlider;
	
	public bool Value
	{
		get
		{
			EnableToggleSlider();
			
			// Any nonzero slider value reads as on, so 0.3 gives true; only exactly 0 is off.
			return Convert.ToBoolean(_toggleSlider.value);
		}
		
		set
		{
			EnableToggleSlider();
			
			// True stores 1 and false stores 0.
			_toggleSlider.value = Convert.ToSingle(value);
		}
	}
	
	public void CheckOnOff()
	{
		EnableToggleSlider();
		
		if (Convert.ToBoolean(_toggleSlider.value) == true)
		{
			SetOn();
		}
		else
		{
			SetOff();
		}
	}
	
	/// <summary>
	/// Fetches the slider lazily so Value and CheckOnOff work even if called before Awake.
	/// </summary>
	private void EnableToggleSlider()
	{
		if (_toggleSlider == null)
		{
			_toggleSlider = this.transform.GetComponent<UISlider>();
		}
	}
	
	public void SetOn()
	{
		_on.gameObject.SetActive(true);
		_off.gameObject.SetActive(false);
	}
	
	public void SetOff()
	{
		_on.gameObject.SetActive(false);
		_off.gameObject.SetActive(true);
	}

	protected void Awake()
	{
		_toggleSlider = this.transform.GetComponent<UISlider>();
	}
	
	protected void OnEnable()
	{
		if (_on == null || _off == null)
		{
			Debug.LogError(string.Format("UILabel on or off cannot be set to null in GameObject: {0}.", gameObject.name));
		}
	}
}

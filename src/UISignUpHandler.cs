/*
 * Drives a sign-up form. After local checks on the username and email, it asks a remote service
 * whether the lowercased username is taken, then whether the email is, and only then signs the
 * player up. Each callback sets flags that a coroutine polls every frame. The form's children are
 * hidden during the checks and shown again on any rejection or failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class UISignUpHandler : MonoBehaviour 
{
	public	UIInput		_username;
	public	UIInput		_email;

	private Transform				_trans;
	private List<GameObject>		_children;

	private bool	_isCheckUsernameDone;
	private bool	_isCheckEmailDone;
	private bool	_isCheckFailed;
	/// <summary>
	/// Both stay true, meaning taken, until a check reports a zero count.
	/// </summary>
	private bool	_usernameExists = true;
	private bool	_emailExists = true;
	private string	_visualUsername;

	public void SignUpPressed()
	{
		// Checks run in order and stop at the first failure, each with its own dialog. The email
		// pattern is matched case-insensitively and must cover the whole string.
		if(_username.value == string.Empty)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Invalid username. Please try again.", "Ok");
			return;
		}
		else if (_username.value.ToLower().Contains("hitler"))
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "This username is not allowed. Please try again.", "Ok");
			return;
		}
		else if (_email.value == string.Empty || !Regex.IsMatch(_email.value, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Invalid email address. Please try again.", "Ok");
			return;
		}
		
		SignInManager.Instance.Parse.CheckUsername(_username.value.ToLower(), OnCheckUsernameSuccess, OnCheckUsernameFailed);

		foreach(Transform child in _trans)
		{
			child.gameObject.SetActive(false);
		}
		StartCoroutine(WaitForCheckUsername());
	}

	private IEnumerator WaitForCheckUsername()
	{
		while (!_isCheckUsernameDone)
		{
			yield return new WaitForEndOfFrame();
		}
		// Cleared so a later attempt waits for a new answer.
		_isCheckUsernameDone = false;

		if (_isCheckFailed || _usernameExists)
		{
			// A failed request takes priority over the taken-name message.
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", _isCheckFailed ? "Sign up failed. Please try again." : "Username already exists. Please try again.", "Ok");
			_isCheckFailed = false;

			foreach(Transform child in _trans)
			{
				child.gameObject.SetActive(true);
			}
		}
		else
		{
			Debug.Log("Email: " + _email.value);
			SignInManager.Instance.Parse.CheckEmail(_email.value.ToLower(), OnCheckEmailSuccess, OnCheckEmailFailed);
			StartCoroutine(WaitForCheckEmail());
		}
	}

	private IEnumerator WaitForCheckEmail()
	{
		while (!_isCheckEmailDone)
		{
			yield return new WaitForEndOfFrame();
		}
		_isCheckEmailDone = false;
		
		if (_isCheckFailed || _emailExists)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", _isCheckFailed ? "Sign up failed. Please try again." : "This Email is already being used. Please try again.", "Ok");
			_isCheckFailed = false;

			foreach(Transform child in _trans)
			{
				child.gameObject.SetActive(true);
			}
		}
		else
		{
			GameManager.Instance.UIContoller.ShowActivityIndicator();
			// The account name is the player ID from the sign-in service. The display name is the
			// form returned by the username check, not the typed text.
			string username = SignInManager.Instance.GoogleGameService.PlayerID;
			SignInManager.Instance.ParseSignUp(username, _visualUsername, _email.value, OnSignUpSuccess, OnSignUpFailed);
		}
	}

	protected void Awake()
	{
		_trans = transform;
	}

	void OnCheckUsernameSuccess(string visualUsername, int usernameCount)
	{
		// Only a zero count marks the name free and keeps the returned display form for sign-up.
		if (usernameCount == 0)
		{
			Debug.Log("Username is unique.");
			_usernameExists = false;
			_visualUsername = visualUsername;
		}
		else
		{
			Debug.Log("Username already exist.");
			_usernameExists = true;
		}
		_isCheckUsernameDone = true;
	}

	/// <summary>
	/// Also marks the check as done, so the waiting coroutine stops and reports the failure.
	/// </summary>
	private void OnCheckUsernameFailed(ParseHelpers.ParseError errorType, string error)
	{
		_isCheckFailed = true;
		_isCheckUsernameDone = true;
	}
	
	void OnCheckEmailSuccess(string email, int emailCount)
	{
		if (emailCount == 0)
		{
			Debug.Log("Email is unique.");
			_emailExists = false;
		}
		else
		{
			Debug.Log("Email already exist.");
			_emailExists = true;
		}
		_isCheckEmailDone = true;
	}
	
	private void OnCheckEmailFailed(ParseHelpers.ParseError errorType, string error)
	{
		_isCheckFailed = true;
		_isCheckEmailDone = true;
	}

	private void OnSignUpSuccess()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
		Destroy(gameObject, 0.01f);
	}
	private void OnSignUpFailed(ParseHelpers.ParseError errorType)
	{
		// Sign-up failed after the player had signed in, so that sign-in is undone before the form
		// closes.
		SignInManager.Instance.GoogleGameService.SignOut();
		GameManager.Instance.UIContoller.HideActivityIndicator();
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Sign up failed. Please try again.", "Ok");
		Destroy(gameObject);
	}
}

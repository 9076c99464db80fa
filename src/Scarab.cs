/*
 * A pickup that counts one scarab and hides itself when a Player-tagged collider enters it.
 */
using UnityEngine;

public class Scarab : MonoBehaviour
{
	protected void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			GameManager.Instance.LevelProperties.AddScarab();
			gameObject.SetActive(false);
		}
	}
}

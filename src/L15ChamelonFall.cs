using UnityEngine;

/// <summary>
/// This script will drop the current object upon impact with the player.
/// </summary>
public class L15ChamelonFall : MonoBehaviour 
{
	protected void OnEnable()
    {
        GetComponent<OnCollider>().OnEnter = OnEnter;
    }

    private void OnEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            rigidbody.isKinematic = false;
            rigidbody.WakeUp();
            GameManager.Instance.UIContoller.ShowMessage("Ouch!!");
            Destroy(gameObject.collider, 1);
        }
    }
}

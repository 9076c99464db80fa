using UnityEngine;

/// <summary>
/// Represents a back button that goes to previous menu from inside a world
/// </summary>
public class LevelSelectBackButton : MonoBehaviour 
{
  //==============================Members============================= 
	public SoundEffectManager _buttonClickSound = null;
	
 //==============================Methods=============================	
  //--------------------------------------------------------------------
  // Awake()
  //--------------------------------------------------------------------	
  protected void Awake()
  {
    if(_buttonClickSound == null)
    {
        Debug.LogError(string.Format("Button Click sound cannot be null in gameObject {0}", gameObject.name));
    }
  }
 //==============================Delegates=============================  
  //--------------------------------------------------------------------
  // OnClick()
  //--------------------------------------------------------------------  	
  protected void OnClick()
  {
    _buttonClickSound.Play();
    transform.parent.gameObject.SetActive(false);
  }
}

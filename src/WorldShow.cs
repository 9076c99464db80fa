/*
 * Tints a world's sprite in the world select menu by whether the world is unlocked in saved data,
 * checked each time the object is enabled.
 */
using UnityEngine;

/// <summary>
/// Hold information about a world inside the world select menu.
/// </summary>
public class WorldShow : MonoBehaviour 
{
  //==============================Members============================= 
	public LevelSequence.Worlds _world = LevelSequence.Worlds.None;
    public Color _enabledColor = new Color(1.0f, 1.0f, 1.0f);
	public Color _disabledColor = new Color(0.43f, 0.43f, 0.43f);
	private UISprite _worldSprite = null;
//==============================Delegates============================= 		
  //--------------------------------------------------------------------
  // Awake()
  //--------------------------------------------------------------------
  protected void Awake()
  {
    // Cached in Awake, which runs before OnEnable, so the sprite is ready for the tint.
    _worldSprite = GetComponent<UISprite>();
  }
  
  //--------------------------------------------------------------------
  // OnEnable()
  //--------------------------------------------------------------------
  protected void OnEnable()
  {
    if(_world == LevelSequence.Worlds.None)
    {
      Debug.LogError(string.Format("World cannot be set to none in gameObject {0}", gameObject.name));
      return;
    }
    
    // A world unlocked while this object stays enabled keeps its old tint until the object is
    // disabled and enabled again.
    if(DataManager.Instance.Worlds.IsWorldUnlocked(_world))
    {
      _worldSprite.color = _enabledColor;
    }
    else
    {
      _worldSprite.color = _disabledColor;
    }
  }
}

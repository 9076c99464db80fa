/*
 * Steps a UISprite through frames taken from its atlas. Every sprite whose name starts with
 * _spritePrefix is collected, or every sprite when the prefix is empty, and the list is sorted by
 * name. OnEnable builds the list and caches the UISprite. GoToFrame rebuilds an empty list itself,
 * but the start, next and previous methods need OnEnable to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UISprite))]
public class UISpriteSteppedAnimation : MonoBehaviour 
{
	public string _spritePrefix; // Prefix of the atlas sprites used as frames
	public bool _loop; // Wraps around at either end of the frame list

	private UISprite _sprite;
	private List<string> _spriteNames = new List<string>();
	private int _index;

	public int SpriteCount{get { return _spriteNames.Count; }}

	public void GoToStartFrame()
	{
		// With zero or one frame, the start, next and previous methods all do nothing.
		if (_spriteNames.Count > 1)
		{
			_index = 0;
			_sprite.spriteName = _spriteNames[0];
		}
	}

	public void GoToNextFrame()
	{
		if (_spriteNames.Count > 1)
		{
			// At the last frame with looping off, the sprite stays where it is. With looping on,
			// _index is set to -1 so the increment lands on 0. For example, with 4 frames, index 3
			// goes to -1 and then to 0.
			if (_index >= _spriteNames.Count - 1 && !_loop)
			{
				return;	
			}
			else if (_index >= _spriteNames.Count - 1)
			{
				_index = -1;
			}
			_index++;
			_sprite.spriteName = _spriteNames[_index];
		}
	}

	public void GoToPreviousFrame()
	{
		if (_spriteNames.Count > 1 )
		{
			if (_index <= 0 && !_loop)
			{
				return;
			}
			else if (_index <= 0)
			{
				// This mirrors the forward case. Setting _index to Count makes the decrement land
				// on the last frame, so index 0 of 4 frames becomes 3.
				_index = _spriteNames.Count;
			}
			_index--;
			_sprite.spriteName = _spriteNames[_index];
		}
	}

	public void GoToFrame(int frameID)
	{
		if (_spriteNames.Count == 0)
			RebuildSpriteList();
		
		// Valid IDs run from 0 to Count-1. An empty atlas match makes every ID invalid, and each
		// one is logged.
		if (frameID >= 0 && frameID <= _spriteNames.Count - 1)
		{
			_index = frameID;
			_sprite.spriteName = _spriteNames[_index];
		}
		else
		{
			Debug.LogError(string.Format("Invalid frameID: {0}.", frameID));
		}
	}

	void RebuildSpriteList()
	{
		if(_sprite == null) _sprite = GetComponent<UISprite>();
		
		_spriteNames.Clear();
		
		if (_sprite != null && _sprite.atlas != null)
		{
			List<UISpriteData> sprites = _sprite.atlas.spriteList;
			
			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sd = sprites[i];

				// StartsWith is case-sensitive, so the prefix must match the atlas names exactly.
				if (string.IsNullOrEmpty(_spritePrefix) || sd.name.StartsWith(_spritePrefix))
				{
					_spriteNames.Add(sd.name);
				}
			}
			_spriteNames.Sort();
		}
	}

	protected void OnEnable ()
	{
		RebuildSpriteList();
	}
}

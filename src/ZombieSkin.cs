using UnityEngine;

/// <summary>
/// Skin with no-op extra hooks; only the textures and bump effect configured on its prefab apply.
/// </summary>
public class ZombieSkin : SkinBase {

	protected override void ApplySkinExtra()
	{
	}

	protected override void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly)
	{
	}

	protected override void RemoveSkinExtra()
	{
	}

	protected override void RemoveSkinExtra(bool skinDisplayOnly)
	{
	}
}

/*
 * Applies a skin's textures to the character and Madu and, in gameplay mode, configures or removes
 * the player's collision particle effect. ActivateSkin has a display-only path that touches only
 * the given objects and a gameplay path; subclasses add extras through the abstract hooks.
 */
using UnityEngine;

public abstract class SkinBase : MonoBehaviour
{
	private const string MADU_BODY = "MaduBody";

	public bool _hasTutSkin = false;
	public Texture2D _tutSkin;
	public bool _hasMaduSkin = false;
	public Texture2D _maduSkin;
	public bool _hasBumpEffect = false;
	public GameObject _bumpEffect;
	/// <summary>
	/// -1 sets every bit, so by default the bump effect plays against all layers.
	/// </summary>
	public LayerMask _bumpEffectWith = -1;

	public void ActivateSkin(GameObject phero, GameObject madu, bool skinDisplayOnly)
	{
		if (_hasTutSkin)
		{
			ChangeTut(phero, _tutSkin);
		}
		if (_hasMaduSkin)
		{
			ChangeMadu(madu.FindChild(MADU_BODY), _maduSkin);
		}

		// Display-only leaves the player's collision effect component untouched.
		if (skinDisplayOnly)
		{
			ApplySkinExtra(phero, madu, true);
		}
		else
		{
			ParticleEffectPlayOnCollide particleEffect = GameManager.Instance.Player.GetComponent<ParticleEffectPlayOnCollide>();
			if (_hasBumpEffect)
			{
				if (particleEffect == null)
				{
					particleEffect = GameManager.Instance.Player.AddComponent<ParticleEffectPlayOnCollide>();
				}
				particleEffect._effectWith = _bumpEffectWith;
				particleEffect._collisionEffectPrefab = _bumpEffect;
			}
			else if (particleEffect != null)
			{
				Destroy(particleEffect);
			}

			ApplySkinExtra();
		}
	}

	public void ActivateSkin()
	{
		ActivateSkin(GameManager.Instance.Player, GameManager.Instance.Madu.FindChild(MADU_BODY), false);
	}

	/// <summary>
	/// Only the removal hooks run; textures are not changed back here.
	/// </summary>
	public void DeactivateSkin()
	{
		RemoveSkinExtra();
	}

	public void DeactivateSkin(bool skinDisplayOnly)
	{
		if (skinDisplayOnly)
		{
			RemoveSkinExtra(true);
		}
		else
		{
			RemoveSkinExtra();
		}
	}

	protected abstract void ApplySkinExtra();

	protected abstract void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly);

	protected abstract void RemoveSkinExtra();

	protected abstract void RemoveSkinExtra(bool skinDisplayOnly);

	private void ChangeTut(GameObject character, Texture2D skin)
	{
		SkinnedMeshRenderer[] mySkinnedMeshRenderer = character.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer skinnedMeshRenderer in mySkinnedMeshRenderer)
		{
			// Renderer.material gives each renderer its own material instance, so the shared
			// material asset keeps its texture.
			skinnedMeshRenderer.material.mainTexture = skin;
		}
	}

	private void ChangeMadu(GameObject character, Texture2D skin)
	{
		MeshRenderer[] meshRenderers = character.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			meshRenderer.material.mainTexture = skin;
		}
	}
}

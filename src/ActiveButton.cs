/*
 * Extension that dims a tk2d sprite to half grey and disables its collider, or restores white and
 * enables it; null is ignored.
 */
using UnityEngine;

public static class ActiveButton
{
	static readonly Color ACTIVE = new Color (1f, 1f, 1f);
	static readonly Color DEACTIVE = new Color (0.5f, 0.5f, 0.5f);


	public static void EnableButtonColor ( this tk2dSprite sprite, bool enable )
	{
		if ( sprite == null ) return;

		sprite.color = enable ? ACTIVE : DEACTIVE;
		Collider collider = sprite.GetComponent< Collider >();
		collider.enabled = enable;
	}
}

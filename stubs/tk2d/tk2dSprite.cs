// Stand-in for the 2D Toolkit sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite): they hold their sprite, colour, scale and size; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	// Sprite ids are indices in one shared name table, standing in for the sprite collections.
	static readonly List<string> names = new List<string>();
	internal static void ResetStandIn() { names.Clear(); }

	[SerializeField] string _spriteName = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public string spriteName { get { return _spriteName; } set { _spriteName = value ?? ""; } }

	public int spriteId
	{
		get { return GetSpriteIdByName(_spriteName); }
		set { if (value >= 0 && value < names.Count) _spriteName = names[value]; }
	}

	public int GetSpriteIdByName(string name)
	{
		int i = names.IndexOf(name ?? "");
		if (i < 0) { names.Add(name ?? ""); i = names.Count - 1; }
		return i;
	}

	public bool SetSprite(string name) { spriteName = name; return true; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50, 50);
	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }
}

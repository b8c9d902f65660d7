/*
 * Tints all child sprites and text meshes toward downColor while the attached UI item is pressed,
 * and back to their original colours when it is released. Start records each child's starting
 * colour, and OnEnable and OnDisable hook the item's down and up events. SetColor tweens every
 * recorded target over 0.2 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUIChildColorUpDown : MonoBehaviour
{
	class Tk2dColorSprite
	{
		public tk2dBaseSprite tk2dSprite;
		public Color upColor = Color.white;
	}

	class Tk2dColorTextMesh
	{
		public tk2dTextMesh tk2dTextMesh;
		public Color upColor = Color.white;
	}

	class ColorTextMesh
	{
		public TextMesh textMesh;
		public Color upColor = Color.white;
	}

	/// <summary>
	/// One pressed colour is shared by all targets; each target's release colour is its own
	/// recorded upColor.
	/// </summary>
	public Color downColor = Color.white;

	List<Tk2dColorSprite> tk2dSprites = new List<Tk2dColorSprite>();
	List<Tk2dColorTextMesh> tk2dTextMeshs = new List<Tk2dColorTextMesh>();
	List<ColorTextMesh> textMeshs = new List<ColorTextMesh>();

	void Start()
	{
		// Passing true includes inactive children. Only children present at Start are recorded,
		// and colour changes made later are not picked up as release colours.
		tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>(true);
		tk2dTextMesh[] textMesh = GetComponentsInChildren<tk2dTextMesh>(true);
		TextMesh[] colorTextMeshs = GetComponentsInChildren<TextMesh>(true);

		foreach(tk2dBaseSprite sprite in sprites)
		{
			Tk2dColorSprite colorSprite = new Tk2dColorSprite();
			colorSprite.tk2dSprite = sprite;
			colorSprite.upColor = sprite.color;
			tk2dSprites.Add(colorSprite);
		}

		foreach(tk2dTextMesh text in textMesh)
		{
			Tk2dColorTextMesh colorTextMesh = new Tk2dColorTextMesh();
			colorTextMesh.tk2dTextMesh = text;
			colorTextMesh.upColor = text.color;
			tk2dTextMeshs.Add(colorTextMesh);
		}

		foreach(TextMesh text in colorTextMeshs)
		{
			ColorTextMesh colorText = new ColorTextMesh();
			colorText.textMesh = text;
			// Reading Renderer.material gives this renderer its own material instance, so tinting
			// one text does not change others that share the material.
			colorText.upColor = text.GetComponent<Renderer>().material.color;
			textMeshs.Add(colorText);
		}
	}

	void OnEnable()
	{
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		if(item != null)
		{
			item.OnDownUIItem += OnDown;
			item.OnUpUIItem += OnUp;
		}
	}

	void OnDisable()
	{
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		if(item != null)
		{
			item.OnDownUIItem -= OnDown;
			item.OnUpUIItem -= OnUp;
		}
	}

	void OnDown(tk2dUIItem item)
	{
		SetColor(true);
	}

	void OnUp(tk2dUIItem item)
	{
		SetColor(false);
	}

	void SetColor(bool isDown)
	{
		foreach(Tk2dColorSprite sprite in tk2dSprites)
		{
			// Killing running tweens first keeps a press tween and a release tween from fighting
			// over the same colour on quick taps.
			HOTween.Kill(sprite.tk2dSprite);
			HOTween.To(sprite.tk2dSprite, 0.2f, "color", (isDown)?downColor:sprite.upColor);
		}

		foreach(Tk2dColorTextMesh text in tk2dTextMeshs)
		{
			HOTween.Kill(text.tk2dTextMesh);
			HOTween.To(text.tk2dTextMesh, 0.2f, "color", (isDown)?downColor:text.upColor);
		}

		foreach(ColorTextMesh text in textMeshs)
		{
			HOTween.Kill(text.textMesh.GetComponent<Renderer>().material);
			HOTween.To(text.textMesh.GetComponent<Renderer>().material, 0.2f, "color", (isDown)?downColor:text.upColor);
		}
	}
}

// Stand-in for the 2D Toolkit text mesh and font: the text mesh holds its text, font and colour; nothing is drawn.
using UnityEngine;

public class tk2dFontData : MonoBehaviour { }

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField, HideInInspector] tk2dFontData _font;   // kept on copies, not made by placeholders

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }
	public tk2dFontData font { get { return _font; } set { _font = value; } }

	// Builds the mesh from the text in the kit; nothing is drawn here.
	public void Commit() { }
}

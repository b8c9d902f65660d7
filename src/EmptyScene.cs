/*
 * On start, shows the device activity indicator and begins loading the Loading scene
 * asynchronously.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour {
	void Start () {
		Handheld.StartActivityIndicator();
		Application.LoadLevelAsync("Loading");
	}
}

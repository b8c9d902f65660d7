/*
 * Each frame, pulses the alpha of every box sprite under this object's BoxRootWidgetHandler
 * between 0 and 0.5, completing one cycle per second.
 */
using UnityEngine;
using System.Collections.Generic;

public class HintAnimation : MonoBehaviour
{
	void Update ()
	{
		float value = Mathf.Abs(Mathf.Sin( Time.time * Mathf.PI ) ) * 0.5f;
		
		List<BoxWidgetHandler> widgets = GetComponent<BoxRootWidgetHandler>().boxWidgets;
		
		foreach( BoxWidgetHandler widget in widgets )
		{
			Color currentColor = widget.GetComponent<tk2dSprite>().color;
			
			currentColor.a = value;
			
			widget.GetComponent<tk2dSprite>().color = currentColor;
		}
	}
}

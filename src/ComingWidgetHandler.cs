/*
 * Implements the widget hooks with empty bodies and holds no state.
 */
using UnityEngine;

public class ComingWidgetHandler : MonoBehaviour, IWidget
{	
	public void DoDataExchange ()
	{}

	public void SetData()
	{
		
	}
}

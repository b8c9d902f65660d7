/*
 * Queues overlays so only one shows at a time. Add appends a name and its params array; Process
 * shows the head entry only if the queue is available and none is open, raising onOverlayAction
 * first. CloseOverlay drops the head entry whatever name is passed, clears the open flag and
 * closes the named overlay, so the next Process can show the next one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class OverlayQue
{
	private static List<OverlayIInfo>	overlayInfos = new List<OverlayIInfo> ();
	public static bool available = true;
	public static event Action<bool, string> onOverlayAction;
	public static bool isOpenedOverlay = false;

	class OverlayIInfo 
	{	
		public string name = "";
		public object param = null;	
		
		public OverlayIInfo (string _name, object _param)
		{
			name = _name;
			param = _param;
		}
	}
	
	public static void ResetOverlays ()
	{
		overlayInfos = new List<OverlayIInfo> ();
	}

	public static void Add (string overlayName, params object[] param)
	{
		overlayInfos.Add (new OverlayIInfo (overlayName, param));
	}

	public static void CloseOverlay (string overlayName)
	{
		overlayInfos.RemoveAt (0);
		isOpenedOverlay = false;
		Scene.CloseOverlay (overlayName);
	}
	
	public static void Process ()
	{
		if (!available) return;
		if ( isOpenedOverlay ) return;
		if (overlayInfos.Count <= 0) return;
		
		if ( onOverlayAction != null )
			onOverlayAction (true, overlayInfos [0].name);
		
		Scene.ShowOverlay (overlayInfos [0].name, overlayInfos [0].param);	
		isOpenedOverlay = true;			
	}
}

/*
 * Scales this renderer to cover the tk2dCamera's screen extents without distortion: the relatively
 * shorter side matches the screen and the other overflows. For example, a 2:1 image on a 16x9
 * screen gets 18x9.
 */
using UnityEngine;

// match the background size to screen size
[RequireComponent( typeof(Renderer) )]
public class BGStretch : MonoBehaviour
{
	public tk2dCamera	cam;
	
	private void	Start ()
	{
		StretchScale();
	}
    
	private void	StretchScale()
	{
		Texture		t	=	GetComponent< Renderer >().sharedMaterial.mainTexture;
		Rect rect		=	cam.ScreenExtents;
		
		float imageAspect	=	((float) t.width) / t.height;
		float screenAspect	=	rect.width / rect.height;
		
		if ( imageAspect > screenAspect )
		{
			transform.localScale	=	new Vector3
										(
											rect.height * imageAspect,
											rect.height,
											1
										);
			
			return;
		}
		
		transform.localScale	=	new Vector3
									(
										rect.width,
										rect.width / imageAspect,
										1
									);
	}
}

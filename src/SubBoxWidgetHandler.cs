/*
 * Visual for one board sub box. SetData picks the outline and shadow sprite names and the glow
 * particle's texture and start size from the current GameMode shape, and triangles use flipped
 * sprites when isUp is false. SetOutline toggles the outline, and ClearAnimation plays the glow,
 * mirroring it along z when isUp is false.
 */
using UnityEngine;
using Data;
using PriveLio;

public class SubBoxWidgetHandler : MonoBehaviour, IWidget
{
    public tk2dSprite outline_sprite;
    public GameObject outline;
    public tk2dSprite shadow;
    public ParticleSystem glow;
    /// <summary>
    /// This defaults to false and decides both the triangle sprite flipping and the glow mirroring.
    /// </summary>
    public bool isUp = false;

    public Texture2D triangleTex;
    public Texture2D squareTex;
    public Texture2D hexaTex;
    
    public void SetData(bool _isUp)
    {
        isUp = _isUp;

        // A game mode outside these three shapes leaves the sprites and glow as they were set
        // before.
        if(GameMode.gameMode == GameType.TRIANGLE)
        {
            outline_sprite.spriteName = isUp ? "stroke_block" : "stroke_block_flip";
            shadow.spriteName = isUp ? "shadow_block" : "shadow_block_flip";

            glow.GetComponent<Renderer>().material.SetTexture("_MainTex",triangleTex);
            glow.startSize = 0.85f;
        }
        else if(GameMode.gameMode == GameType.SQUARE)
        {
            outline_sprite.spriteName = "square_stroke_block";
            shadow.spriteName = "shadow_block";

            glow.GetComponent<Renderer>().material.SetTexture("_MainTex",squareTex);
            glow.startSize = 1f;
        }
        else if(GameMode.gameMode == GameType.HEXA)
        {
            outline_sprite.spriteName = "hexa_stroke_block";
            shadow.spriteName = "hexa_shadow_block";

            glow.GetComponent<Renderer>().material.SetTexture("_MainTex", hexaTex);
            glow.startSize = 0.9f;
        }

        DoDataExchange();
    }
    
    public void DoDataExchange()
    {
    }
    
    public void SetOutline(bool isSet)
    {
        outline.SetActive(isSet);
    }
    
    public void ClearAnimation()
    {
        if(isUp)
        {
            glow.transform.localScale = new Vector3(1,1,1);
            glow.Play();    
        }
        else
        {
            glow.transform.localScale = new Vector3(1,1,-1);
            glow.Play();    
        }
    }

}

/*
 * Runs an ambient particle layer. On enable it sizes a movement area from the camera's visible
 * half-extents and spawns ten particles, each driven by two endless HOTween tweens, one for
 * movement and one for rotation, identified by the particle's instance ID plus "move" or "rotate".
 * On disable it kills those tweens by the same IDs and destroys the particles. Rising mode moves
 * particles from below the view to above it; falling mode moves them downward and nudges them
 * sideways each update. A random depth value per particle sets its scale, alpha, speed and spin.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ParticleAnimation : MonoBehaviour {
    public Camera cam;

    [SerializeField]
    GameObject prefabParticle;
    [SerializeField]
    string particleSpriteName;

    List<GameObject> particleList = new List<GameObject>();
    /// <summary>
    /// Placeholder bounds; StartAnimation overwrites all four before any particle is created.
    /// </summary>
    float startY = -10;
    float endY = 10;
    float leftX = -10;
    float rightX = 10;
    [SerializeField]
    bool isRisingAnimation = true;

    void OnEnable()
    {
        StartAnimation();
    }

    void OnDisable()
    {
        StopAnimation();
    }

    public void StartAnimation()
    {
        // The world point of the screen's lower-left corner minus the camera position gives the
        // half-extents. Half-extents of (4,6) give startY -7.5 and endY 8.5 when rising, startY -6
        // and endY 7 when falling, with x from -4 to 4.
        Vector3 camPoint = cam.GetComponent<Camera>().ScreenToWorldPoint(Vector3.zero);
        Vector3 distVector = camPoint - cam.gameObject.transform.position;
        if(isRisingAnimation)
            startY = -Mathf.Abs(distVector.y) -1.5f;
        else
            startY = -Mathf.Abs(distVector.y);
        endY = Mathf.Abs(startY) + 1f;
        leftX = -Mathf.Abs(distVector.x);
        rightX = Mathf.Abs(leftX);

        for (int i = 0; i < 10; i++)
        {
            CreateParticle();
        }
    }

    public void StopAnimation()
    {
        // Tweens are killed before each particle is destroyed, so no tween goes on driving a
        // destroyed transform.
        foreach (GameObject go in particleList)
        {
            StopTween(go);
            Destroy(go);
        }
        particleList.Clear();
    }

	/// <summary>
	/// Restarts the tween of the first particle outside the open band between startY and endY, and
	/// only that one per call.
	/// </summary>
	private void CheckParticle()
    {
        foreach (GameObject go in particleList)
        {
            if (go.transform.localPosition.y < endY && go.transform.localPosition.y > startY)
                continue;

            StartTween(go);
            break;
        }
    }

    private void CreateParticle()
    {
         GameObject particle = Instantiate(prefabParticle);
         particleList.Add(particle);
         particle.transform.parent = transform;
         // The initial position is replaced at once by StartTween.
         particle.transform.localPosition = new Vector3(0, startY, 3);
         StartTween(particle);
    }

    void StartTween(GameObject particle)
    {
        float nextPosX = Random.Range(leftX, rightX);
        float currentPosY = isRisingAnimation ? startY : endY;
        float nextPosY = isRisingAnimation ? endY : startY;
        
        particle.transform.localPosition = new Vector3(nextPosX, currentPosY, 3);
        particle.transform.eulerAngles = new Vector3(0,0, Random.Range(0,360));
        // Integer Random.Range excludes 5, so the sprite is one of the names with suffix _1 to _4.
        particle.GetComponent<tk2dSprite>().spriteName = string.Format("{0}_{1}", particleSpriteName, Random.Range(1, 5));

        //distance에 따른 속도, scale변환
        float distance = 0f;
        float moveDuration = 0f;
        if (isRisingAnimation)
        {
            // Rising: distance 0.3 to 0.7 gives scale 0.6 to 1.0, alpha equal to distance and a
            // duration from 21 down to 9 seconds, so larger and more opaque particles move faster.
            distance = Random.Range(0.3f, 0.7f);            
            particle.transform.localScale = Vector3.one * (distance + 0.3f);
            particle.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, distance);
            moveDuration = 30f - distance * 30f;
        }
        else
        {
            // Falling: distance 0.1 to 0.3 gives scale 0.8 to 1.0, alpha 0.5 to 0.7 and a duration
            // from 36 down to 28 seconds.
            distance = Random.Range(0.1f, 0.3f);            
            particle.transform.localScale = Vector3.one * (distance + 0.7f);
            particle.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, distance + 0.4f);
            moveDuration = 40f - distance * 40f;
        }
        
        // Loops endlessly from the start edge back to the far edge after a random delay of up to 2
        // seconds; each completed pass picks a new sprite variant.
        HOTween.To(particle.transform, moveDuration, new TweenParms()
            .Prop("localPosition", new Vector3(particle.transform.localPosition.x, nextPosY, particle.transform.localPosition.z), false)
            .Ease(EaseType.Linear)
            .Loops(-1)
            .Id(particle.GetInstanceID() + "move")
            .Delay(Random.Range(0, 2f))
            .OnStepComplete(delegate(TweenEvent data)
            {
                if (data.parms[0] != null)
                {
                    ((GameObject)data.parms[0]).GetComponent<tk2dSprite>().spriteName = string.Format("{0}_{1}", particleSpriteName, Random.Range(1, 5));
                }
            }, particle)
            .OnUpdate(delegate(TweenEvent Data)
            {
                // Falling mode only: after each tween update the particle is translated 0.5 units
                // toward nextPosX + 3 (parms[1]), along its own rotated axes, which is
                // Transform.Translate's default.
                if (!isRisingAnimation)
                {
                    if (Data.parms[0] != null)
                    {
                        Transform tr = ((GameObject)Data.parms[0]).transform;
                        if (tr.localPosition.x >= ((float)Data.parms[1]) + 3) // 오른쪽에 있으면
                        {
                            tr.Translate(-0.5f, 0, 0);
                        }
                        else if (tr.localPosition.x < ((float)Data.parms[1]) + 3) //왼쪽에 있으면
                        {
                            tr.Translate(0.5f, 0f, 0f);
                        }
                    }
                }
            }, particle, nextPosX));

        //rotate
        float rotateAngle = Random.Range(0, 2) == 0 ? 90 : -90;
        // Spin is inversely tied to distance: ±90 over distance 0.5 gives ±180 degrees, and over
        // 0.1 gives ±900.
        rotateAngle = rotateAngle * 1 / distance;
        float rotateDuration = 0f;

        if (isRisingAnimation)
        {
            rotateDuration = 30f - distance * 30f;
        }
        else
        {
            rotateDuration = 15f - distance * 15f;
        }
        // The yoyo loop swings each particle back and forth over rotateAngle instead of turning it
        // in one direction.
        HOTween.To(particle.transform, rotateDuration, new TweenParms()
            .Prop("eulerAngles", new Vector3(0,0, particle.transform.eulerAngles.z + rotateAngle), false)
            .Ease(EaseType.Linear)
            .Loops(-1, LoopType.Yoyo)
            .Id(particle.GetInstanceID() + "rotate"));
    }

    void StopTween(GameObject particle)
    {
        // These IDs must match the strings given to Id in StartTween, or the tweens keep running.
        HOTween.Kill(particle.GetInstanceID() + "move");
        HOTween.Kill(particle.GetInstanceID() + "rotate");
    }
}

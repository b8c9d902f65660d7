/*
 * Loading screen that, after any EU consent prompt, logs a timing event, scales its background to
 * cover the camera view and loads the play scene asynchronously. Each frame it then mirrors the
 * load progress as a percentage text and a progress bar.
 */
using UnityEngine;
using PriveLio;

[RequireComponent(typeof(Renderer))]
public class LoadingHandler : MonoBehaviour {
	public tk2dCamera cam;
	public tk2dProgress progress;
	public tk2dTextMesh progressText;
	
	private AsyncOperation asyncOp = null;
	
	void Start () {

        // This runs either at once or from the consent callback; asyncOp stays null until then,
        // which keeps Update idle.
        System.Action doLoad = () =>
        {
            DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "IN");

            StretchScale();
            asyncOp = Application.LoadLevelAsync("play");
            Handheld.StartActivityIndicator();
        };

        if (BMGDPR.IsEU() && Platform.IsGDPRAgreed == false)
        {
            BMGDPR.ShowGDPR(null, (result) => doLoad());
            return;
        }
        
        doLoad();
	}

    void StretchScale() {

        Texture texture = GetComponent<Renderer>().sharedMaterial.mainTexture;

        Rect screenExtents = cam.ScreenExtents;

        float imageAspect = (float)texture.width / texture.height;
        float cameraAspect = screenExtents.width / screenExtents.height;

        // This is a cover fit: an image aspect of 2 against a camera aspect of 1.5 with height 10
        // gives a scale of 20 by 10, overflowing the camera width of 15.
        if (imageAspect > cameraAspect)
        {
            transform.localScale = new Vector3(screenExtents.height * imageAspect, screenExtents.height, 1f);
        }
        else
        {
            transform.localScale = new Vector3(screenExtents.width, screenExtents.width / imageAspect, 1f);
        }
    }
	
	void Update(){
		if(asyncOp == null) return;
		
		float progress = asyncOp.progress;
		if(progress > 1f) progress = 1f;
		
		int value = (int)(progress * 100);
		
		progressText.text = value.ToString()+"%";
		progressText.Commit();
		
		SetProgress(progress * 100);
	}
	
	void SetProgress(float progressValue){
		progress.Percent = progressValue;
	}
}

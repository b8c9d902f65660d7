/*
 * Widget for one completed quest. SetData stores the quest and its parent and then refreshes;
 * DoDataExchange fills in the title and completion message, manages the new badge and plays a
 * clear particle effect once, saving each flag it changes through SaveContext. A click messages
 * the parent and clears the new flag.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Data;

    public class QuestCompleteWidgetHandler : MonoBehaviour, IWidget {
	
	GameObject parent;
	public Quest data = null;
	
	public tk2dTextMesh title;
	public tk2dTextMesh desc;
	
	public ParticleSystem crossParticle;
	
	public GameObject progress;
	
	public GameObject newIcon;
	
    
    public void SetData(Quest _data, GameObject _parent)
    {
        Debugger.Assert(_data != null, "QuestCompleteWidgetHandler _data != null");
        Debugger.Assert(_parent != null, "QuestCompleteWidgetHandler _parent != null");
        
		data = _data;
		parent = _parent;
		DoDataExchange();
    }
    
    public void DoDataExchange()
    {
		title.text = data.title;
		title.Commit();
		
		desc.text = data.completemessage;
		desc.Commit();
		
		// With first-version user data, the new flag is cleared at once, so the badge below stays
		// hidden.
		if(DataContainer<Root>.Data.userdata.record.isFirstVersion && data.record.isNew)
		{
			data.record.isNew = false;
			data.SaveContext();
		}
		
		if(data.updateNumber == PlannerBuild.Instance.updateNumber && data.record.isNew) newIcon.gameObject.SetActive(true);
		else newIcon.gameObject.SetActive(false);
		
		// The particle plays only the first time; after that, the saved isClearAnimation flag
		// stops it from replaying.
		if(data.record.isClear && !data.record.isClearAnimation)
		{
			crossParticle.Play();
			
			data.record.isClearAnimation = true;
			data.SaveContext();
		}
		
		progress.GetComponent<Renderer>().material.SetTextureOffset("_Alpha", new Vector2(0,0));
    }
	
	public void OnClick_Self(tk2dUIItem obj)
	{
		BMSoundHelper.Play("se_btnclick");
		
		parent.SendMessage("OnClickCompleteQuest",this);
		
		if(data.record.isNew)
		{
			data.record.isNew = false;
			data.SaveContext();
			newIcon.gameObject.SetActive(false);
		}
		
	}
}

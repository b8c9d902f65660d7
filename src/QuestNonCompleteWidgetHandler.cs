/*
 * Widget for an unfinished quest. SetData stores the quest and its parent and then refreshes;
 * DoDataExchange shows the title, the description and a progress string from QuestReporter, sizes
 * a progress bar and glow to match, and manages the new badge. A click messages the parent and
 * clears the saved new flag.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using System;
using Data;

    public class QuestNonCompleteWidgetHandler : MonoBehaviour, IWidget {
	
	GameObject parent;
	public Quest data = null;
	
	public tk2dTextMesh title;
	public tk2dTextMesh desc;
	public tk2dTextMesh clearRate;
	
	public GameObject progress;
    public tk2dSlicedSprite glow;
	
	public GameObject newIcon;
	
	
    public void SetData(Quest _data, GameObject _parent)
    {
        Debugger.Assert(_data != null, "QuestNonCompleteWidgetHandler _data != null");
        Debugger.Assert(_parent != null, "QuestNonCompleteWidgetHandler _parent != null");
        
		data = _data;
		parent = _parent;
		DoDataExchange();
    }
    
    public void DoDataExchange()
    {
		title.text = data.title;
		title.Commit();
		
		desc.text = data.desc;
		desc.Commit();

		if (DataContainer<Data.Root>.Data.userdata.record.isFirstVersion && data.record.isNew) 
        {
            data.record.isNew = false;
            data.SaveContext();
		}

        if (data.updateNumber == PlannerBuild.Instance.updateNumber && data.record.isNew) newIcon.gameObject.SetActive (true);
        else newIcon.gameObject.SetActive (false);


        string successRateStr = QuestReporter.QuestSuccessRate(data);
        // A quest whose description is exactly "Hidden quest" shows ? instead of its progress
        // text, though the bar below still reflects that progress.
        if (data.desc.Equals ("Hidden quest")) 
        {
            clearRate.text = string.Format ("?");
        } 
        else 
        {
            clearRate.text = successRateStr;
        }
		clearRate.Commit();
		
		// This expects the progress text in the form done/total, so "3/4" gives 0.75.
		string[] successRateArr = successRateStr.Split('/');
		float successRate = System.Convert.ToSingle(successRateArr[0])/System.Convert.ToSingle(successRateArr[1]);
		
		// The offset runs from 0.78 at no progress down to 0 when complete, and the glow width
		// runs from 0 to 136; at 0.75 progress these are 0.195 and 102.
		progress.GetComponent<Renderer>().material.SetTextureOffset("_Alpha", new Vector2(0.78f - successRate*0.78f, 0));
		glow.dimensions = new Vector2(136*successRate,16);
    }
	
	public void OnClick_Self(tk2dUIItem obj)
	{
		BMSoundHelper.Play("se_btnclick");
		
		parent.SendMessage("OnClickNonCompleteQuest",this);
		
		if(data.record.isNew)
		{
			data.record.isNew = false;
			data.SaveContext();
			newIcon.gameObject.SetActive(false);
		}
	}
}

/*
 * Minimal widget for a finished quest: SetData asserts the quest is non-null, stores it and at
 * once writes its title into the text mesh.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Data;

    public class QuestFinishWidgetHandler : MonoBehaviour, IWidget {
	
	public Quest data = null;
	
	public tk2dTextMesh title;
	
    
    public void SetData(Quest _data)
    {
        Debugger.Assert(_data != null, "QuestFinishWidgetHandler _data != null");
		data = _data;
		DoDataExchange();
    }
    
    public void DoDataExchange()
    {
		title.text = data.title;
		title.Commit();
    }
	
}

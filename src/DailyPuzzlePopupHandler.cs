/*
 * Shows the daily puzzle menu with one slot per game type. DoDataExchange runs SetData, which
 * clears and saves all daily clear counts and received flags when the stored day is missing or
 * earlier than today. It then runs SetBtn, which paints each slot from those counts. Clicking a
 * slot either opens the reward popup or the already-solved popup, or closes this popup with the
 * chosen game type.
 */
using SeltaVex;
using Data;
using System;
using UnityEngine;

public class DailyPuzzlePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] tk2dCamera cam;
    [SerializeField] GameObject curtain;

    public tk2dSprite[] icons;
    public tk2dTextMesh[] names;
    public tk2dTextMesh[] clearTexts;
    public tk2dSprite[] shines;
    public tk2dSprite[] btnSprite;
    public tk2dSprite[] progressBar;

    public tk2dFontData[] fonts;

    public void DoDataExchange()
    {
        SetData();
        SetBtn();
    }

    public void OnEnterPopup(object param)
    {

    }

    public void OnLeavePopup()
    {

    }

    void SetData()
    {
        string lastDate = DataContainer<Root>.Data.dailypuzzledata.record.lastDate;
        bool isChanged = false;

        // NONE marks a record that has never been dated, which forces a reset.
        if (lastDate.Equals("NONE"))
        {
            isChanged = true;
        }
        else
        {
            // Formatting to yyyy-MM-dd and parsing back drops the time of day, so 23:59 yesterday
            // to 00:01 today gives 1. A lastDate later than today gives a negative value and no
            // reset.
            string nowDate = DateTime.Now.ToString("yyyy-MM-dd");

            DateTime nowDay = DateTime.Parse(nowDate);
            DateTime lastDay = DateTime.Parse(lastDate);
            TimeSpan timeResult = nowDay - lastDay;

            if (timeResult.Days > 0)
            {
                isChanged = true;
            }
        }

        if (isChanged)
        {
            DataContainer<Root>.Data.dailypuzzledata.record.lastDate = DateTime.Now.ToString("yyyy-MM-dd");

            // dailyRecived is indexed with the same bound, so it must be at least as long as
            // dailyCleard.
            for (int i=0; i<DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard.Length; i++)
            {
                DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[i] = 0;
                DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[i] = false;
            }

            DataContainer<Root>.Data.dailypuzzledata.SaveContext();
        }
    }

    void SetBtn()
    {
        // The UI arrays and both record arrays are indexed by i, while the click handlers read the
        // record at (int)GameType. Slot i must therefore belong to the game type with value i.
        for (int i=0; i<clearTexts.Length; i++)
        {
            // Three clears with no claim show GET, a claimed slot shows 3/3, and anything else
            // shows progress such as 1/3. fonts[1] marks the completed states.
            if (DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[i] >= 3 && !DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[i])
            {
                btnSprite[i].spriteName = "btn_quest_completed";
                progressBar[i].spriteName = "bg_package_completed_count";

                clearTexts[i].text = "GET";
                clearTexts[i].font = fonts[1];

                names[i].font = fonts[1];
            }
            else if (DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[i])
            {
                btnSprite[i].spriteName = "btn_quest_completed";
                progressBar[i].spriteName = "bg_package_completed_count";

                clearTexts[i].text = "3/3";
                clearTexts[i].font = fonts[1];

                names[i].font = fonts[1];
            }
            else
            {
                btnSprite[i].spriteName = "btn_package_orange";
                progressBar[i].spriteName = "bg_package_orange_count";

                clearTexts[i].text = string.Format("{0}/3", DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[i]);
                clearTexts[i].font = fonts[0];

                names[i].font = fonts[0];
            }

            clearTexts[i].Commit();

            icons[i].spriteName = DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[i] ? "icon_crown" : "icon_gift";

            // The shine stays on for any slot with three or more clears, whether claimed or not.
            shines[i].gameObject.SetActive(DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[i] >= 3);
        }
    }

	private void OnClickClose()
	{
        BMSoundHelper.Play("se_btnclick");

        Scene.ClosePopup("DailyPuzzlePopup");
    }

    private void OnClickTriangle()
    {
        BMSoundHelper.Play("se_btnclick");

        if (DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameType.TRIANGLE] >= 3 && !DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)GameType.TRIANGLE])
        {
            Scene.ShowPopup("DailyRewardPopup", GameType.TRIANGLE, (isSuccess) =>
            {
                // Repaints every slot after the reward popup closes, so the buttons show whatever
                // it changed.
                DoDataExchange();
            });
        }
        else if (DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)GameType.TRIANGLE])
        {
            Scene.ShowPopup("DailyAssertPopup");
        }
        else
        {
            // Closes with the chosen game type as the close argument.
            Scene.ClosePopup("DailyPuzzlePopup", GameType.TRIANGLE);
        }
    }

    /// <summary>
    /// Makes the same three-way choice as OnClickTriangle, for the square slot.
    /// </summary>
    private void OnClickSquare()
    {
        BMSoundHelper.Play("se_btnclick");

        if (DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameType.SQUARE] >= 3 && !DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)GameType.SQUARE])
        {
            Scene.ShowPopup("DailyRewardPopup", GameType.SQUARE, (isSuccess) =>
            {
                DoDataExchange();
            });
        }
        else if (DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)GameType.SQUARE])
        {
            Scene.ShowPopup("DailyAssertPopup");
        }
        else
        {
            Scene.ClosePopup("DailyPuzzlePopup", GameType.SQUARE);
        }
    }

    /// <summary>
    /// Makes the same three-way choice as OnClickTriangle, for the hexa slot.
    /// </summary>
    private void OnClickHexa()
    {
        BMSoundHelper.Play("se_btnclick");

        if (DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameType.HEXA] >= 3 && !DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)GameType.HEXA])
        {
            Scene.ShowPopup("DailyRewardPopup", GameType.HEXA, (isSuccess) =>
            {
                DoDataExchange();
            });
        }
        else if (DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)GameType.HEXA])
        {
            Scene.ShowPopup("DailyAssertPopup");
        }
        else
        {
            Scene.ClosePopup("DailyPuzzlePopup", GameType.HEXA);
        }
    }

    private void OnEscape()
    {
        Scene.ClosePopup("DailyPuzzlePopup");
    }
}

/*
 * Drives one officer entry in a list used for three jobs chosen by displayMode: 0 inspects an
 * officer, 1 picks a governor for the selected province, and 2 fills the selected board slot.
 * PreInit wires the click and hover handlers and hides the entry. Activate binds an officer ID,
 * portrait texture and mode, and Deactivate hides the entry again, so one entry can show different
 * officers in turn. Hover and click look up the officer through GameDataManager each time and
 * route tooltips, previews and assignments to the shared TacticalGUIManager panels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OfficerPreviewPlaceholder : MonoBehaviour
{
    public int offId;
    public int index = 0;
    public int displayMode = 0;
    public RawImage image;
    public Button thisButton;
    public bool isActive = false;

    /// <summary>
    /// Call once per entry: each call adds another click listener and registers the object with the
    /// mouse tracker again, so a second call would run ClickOnOfficer twice per click.
    /// </summary>
    public void PreInit(int index)
    {
        thisButton.onClick.AddListener(() => ClickOnOfficer());
        MouserPointerHandler.mph.AddMouseTracker(this.gameObject, OnPointerEnter, OnPointerExit);
        isActive = false; this.gameObject.SetActive(false);
        this.index = index;
    }
    public void Activate(int offId, Texture2D texture, int displayMode)
    {
        // Mode 0 always starts untinted; in the other modes an officer already on the board or
        // governing gets tint 1, the same tint ClickOnOfficer sets after a board click.
        if(displayMode == 0)
        {
            Highlight(0);
        }
        else
        {
            if(GameDataManager._gm.GetOfficer(offId).isBoard || GameDataManager._gm.GetOfficer(offId).isGovernor)
            {
                Highlight(1);
            }
            else
            {
                Highlight(0);
            }
        }
        this.displayMode = displayMode;
        if(displayMode == 0)
        {
            this.GetComponent<RectTransform>().sizeDelta = new Vector2(320, 147);
        }
        else
        {
            this.GetComponent<RectTransform>().sizeDelta = new Vector2(230, 147);
        }
        image.texture = texture;
        this.offId = offId; this.gameObject.SetActive(true);
        isActive = true;
    }
    public void Deactivate()
    {
        this.isActive = false; this.gameObject.SetActive(false);
    }

    public void OnPointerEnter(GameObject hovered)
    {
        // Everything in this handler, including the stat previews and the hover tint, is skipped
        // when tooltips are turned off in settings.
        if(GameSettings.settings.GetTooltipActive())
        {
            if(displayMode == 0)
            {
                TacticalGUIManager.tgm.mmttp.SetTooltip("Inspect officer #A",
                    new string[] { GameDataManager._gm.GetOfficer(offId).familyName });
            }
            else if (displayMode == 1)
            {
                if(GameDataManager._gm.GetOfficer(offId).isBoard)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Officer #A is already a member of the Board",
                    new string[] { GameDataManager._gm.GetOfficer(offId).familyName });
                }
                else if (GameDataManager._gm.GetOfficer(offId).isGovernor)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Officer #A is already governor of #B",
                    new string[] { GameDataManager._gm.GetOfficer(offId).familyName,
                    ProvinceAccess.pa.GetName(GameDataManager._gm.GetOfficer(offId).province) });
                }
                else
                {
                    // Only a free officer gets the hover tint and a province stats preview built
                    // from its Modifiers().
                    Highlight(2);
                    TacticalGUIManager.tgm.provinceGUI.StatsPreview(GameDataManager._gm.GetOfficer(offId).Modifiers());
                }
            }
            else if(displayMode == 2)
            {
                if (GameDataManager._gm.GetOfficer(offId).isBoard)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Officer #A is already a member of the Board",
                    new string[] { GameDataManager._gm.GetOfficer(offId).familyName });
                }
                else if (GameDataManager._gm.GetOfficer(offId).isGovernor)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Officer #A is already governor of #B",
                    new string[] { GameDataManager._gm.GetOfficer(offId).familyName,
                    ProvinceAccess.pa.GetName(GameDataManager._gm.GetOfficer(offId).province) });
                }
                else
                {
                    // Board mode passes the whole officer to boardUI for its preview, rather than
                    // using the province panel.
                    TacticalGUIManager.tgm.boardUI.PreviewMods(GameDataManager._gm.GetOfficer(offId));
                    Highlight(2);
                }
            }
        }
    }
    public void OnPointerExit(GameObject hovered)
    {
        if(GameSettings.settings.GetTooltipActive())
        {
            if(displayMode == 0)
            {
                TacticalGUIManager.tgm.mmttp.HideTooltip();
            }
            else if (displayMode == 1)
            {
                // Both branches hide the tooltip and clear the preview, and the board branch below
                // does the same with ResetPreviewMods; only a free officer is reset to tint 0, so
                // a busy officer keeps tint 1 from Activate.
                if(GameDataManager._gm.GetOfficer(offId).isBoard || GameDataManager._gm.GetOfficer(offId).isGovernor)
                {
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    TacticalGUIManager.tgm.provinceGUI.CleanStatsPreview();
                }
                else
                {

                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    TacticalGUIManager.tgm.provinceGUI.CleanStatsPreview();
                    Highlight(0);
                }
            }
            else if(displayMode == 2)
            {
                if (GameDataManager._gm.GetOfficer(offId).isBoard || GameDataManager._gm.GetOfficer(offId).isGovernor)
                {
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    TacticalGUIManager.tgm.boardUI.ResetPreviewMods();
                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    TacticalGUIManager.tgm.boardUI.ResetPreviewMods();
                    Highlight(0);
                }
            }
        }
    }

    /// <summary>
    /// Assigns nothing itself: it opens a confirmation dialog with ConfirmAssign as the callback,
    /// so the governor is set only when that callback receives true.
    /// </summary>
    public void AssignToProvince(int province)
    {
        TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, do you want to assign officer #A as governor of the province of #B?",
            new string[] { GameDataManager._gm.GetOfficer(offId).familyName, ProvinceAccess.pa.GetName(province) },
            ConfirmAssign);
    }

    /// <summary>
    /// A false answer changes nothing, leaving the list open and the assignGovernor flag as it was.
    /// </summary>
    public void ConfirmAssign(bool confirm)
    {
        if(confirm)
        {
            TacticalGUIManager.tgm.provinceGUI.AssignGovernor(GameDataManager._gm.GetOfficer(offId));
            TacticalGUIManager.tgm.assignGovernor = false;
            TacticalGUIManager.tgm.officersScrollUI.ClosePanel();
        }
    }

    public void ClickOnOfficer()
    {
        if(displayMode == 0)
        {
            TacticalGUIManager.tgm.officerUI.OpenPanel(false, GameDataManager._gm.GetOfficer(offId));
        }
        else if(displayMode == 1)
        {
            // Officers already on the board or governing are ignored in this mode.
            if(!GameDataManager._gm.GetOfficer(offId).isBoard && !GameDataManager._gm.GetOfficer(offId).isGovernor)
            {
                // With no selected province, reading provinceID throws NullReferenceException, and
                // the catch turns that into clearing the tooltip and slot outline and closing the
                // officer list. A NullReferenceException from inside AssignToProvince lands here
                // as well; in that case the province panels are closed only if no province is
                // selected.
                try
                {
                    this.AssignToProvince(TacticalMapManager.tmm.selectedProvince.provinceID);
                }
                catch (System.NullReferenceException)
                {
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    TacticalGUIManager.tgm.boardUI.OutlineOff(TacticalGUIManager.tgm.boardUI.selectedSlot);
                    TacticalGUIManager.tgm.officersScrollUI.ClosePanel();
                    if(TacticalMapManager.tmm.selectedProvince == null)
                    {
                        if (TacticalGUIManager.tgm.provincePanelUIOpen)
                        {
                            TacticalGUIManager.tgm.provincePanelUI.ClosePanel();
                        }
                        if (TacticalGUIManager.tgm.provincePanelOpen)
                        {
                            TacticalGUIManager.tgm.provinceGUI.ClosePanel();
                        }
                    }
                }
            }
        }
        else if(displayMode == 2)
        {
            // Clears the hover preview first, whether or not the click changes the board.
            TacticalGUIManager.tgm.boardUI.ResetPreviewMods();
            if (!GameDataManager._gm.GetOfficer(offId).isBoard && !GameDataManager._gm.GetOfficer(offId).isGovernor)
            {
                // When swapping, the current occupant of the selected slot is looked up through
                // slotsPerID and removed before the chosen officer is added to that same slot.
                if (TacticalGUIManager.tgm.boardUI.swapping)
                {
                    BoardManager._bm.RemoveOfficer(BoardManager._bm.slotsPerID[TacticalGUIManager.tgm.boardUI.selectedSlot],
                    TacticalGUIManager.tgm.boardUI.selectedSlot);
                    BoardManager._bm.AddOfficer(GameDataManager._gm.GetOfficer(offId),
                        TacticalGUIManager.tgm.boardUI.selectedSlot);
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    TacticalGUIManager.tgm.boardUI.OutlineOff(TacticalGUIManager.tgm.boardUI.selectedSlot);
                    TacticalGUIManager.tgm.officersScrollUI.ClosePanel();
                }
                else
                {
                    BoardManager._bm.AddOfficer(GameDataManager._gm.GetOfficer(offId),
                        TacticalGUIManager.tgm.boardUI.selectedSlot);
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    TacticalGUIManager.tgm.boardUI.OutlineOff(TacticalGUIManager.tgm.boardUI.selectedSlot);
                    TacticalGUIManager.tgm.officersScrollUI.ClosePanel();
                }
            }
            // Runs on every board-mode click, including clicks on busy officers, giving the entry
            // the tint Activate gives board members and governors.
            this.Highlight(1);
        }
    }
    /// <summary>
    /// Mode 0 restores white, 1 marks officers on the board or governing, and 2 marks a free
    /// officer under the pointer; any other value leaves the colour unchanged. Components are
    /// divided by 255 because Unity's Color takes floats from 0 to 1.
    /// </summary>
    public void Highlight(int mode)
    {
        switch(mode)
        {
            case 0:
                image.color = Color.white;
                break;
            case 1:
                image.color = new Color(234f / 255f, 172f / 255f, 172f / 255f);
                break;
            case 2:
                image.color = new Color(255f / 255f, 232f / 255f, 135f / 255f);
                break;
        }
    }
}

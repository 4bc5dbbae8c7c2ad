/*
 * One save slot panel on the main menu. MainMenuManager calls InitElement once with the slot's
 * index, then InitSave or InitEmpty each time the new or load view opens. The load flag given
 * there decides whether clicking the slot opens the new-game options or loads the stored save.
 * Filled slots show mode, difficulty, turn, play time and save time. The cancel button deletes the
 * save after a dialog confirmation and returns the slot to empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class SaveSlotUIElement : MonoBehaviour
{
    /// <summary>
    /// Set only by InitSave. StartNew's load path and ConfirmDelete read save.slot, so they rely on
    /// InitSave having run first.
    /// </summary>
    public SaveGame save;

    public TextMeshProUGUI difficultyValue, gameModeValue, lastSaveValue, durationValue;
    public TextMeshProUGUI turnValue;

    public Button slotButton, cancelButton;
    public GameObject usedSlot, clickForNew;
    public TextMeshProUGUI clickForNewText;

    /// <summary>
    /// isLoad comes from the view that filled the slot; isNew is true after InitEmpty and false
    /// after InitSave.
    /// </summary>
    private bool isLoad, isNew;
    public int index;

    public void InitElement(int position)
    {
        // Listeners are added on every call, so this is meant to run once per slot, as
        // MainMenuManager.Start does.
        slotButton.onClick.AddListener(() => StartNew());
        cancelButton.onClick.AddListener(() => DeleteSave());

        index = position;

        MouserPointerHandler.mph.AddMouseTracker(slotButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancelButton.gameObject, OnPointerEnter, OnPointerExit);
    }

    public void InitSave(SaveGame save, bool load)
    {
        this.save = save;

        gameModeValue.text = ((save.isSandbox) ? LocalizationManager.GetTranslation("Sandbox") : LocalizationManager.GetTranslation("Campaign"));
        gameModeValue.color = ((save.isSandbox) ? new Color32(255, 220, 136, 255) : new Color32(34, 193, 155, 255));

        // Difficulty 0, 1 and 2 map to Easy, Intermediate and Hardcore; any other value leaves the
        // previous text.
        switch (save.difficulty)
        {
            case 0:
                {
                    difficultyValue.text = "[" + LocalizationManager.GetTranslation("Easy") + "]";
                    break;
                }
            case 1:
                {
                    difficultyValue.text = "[" + LocalizationManager.GetTranslation("Intermediate") + "]";
                    break;
                }
            case 2:
                {
                    difficultyValue.text = "[" + LocalizationManager.GetTranslation("Hardcore") + "]";
                    break;
                }
        }
        if (DemoManager.demo != null)
        {
            // In demo builds, turn 24 shows "24" while turn 25 or more shows "Demo Completed".
            if (save.turn < 25)
            {
                turnValue.text = save.turn.ToString();
            }
            else
            {
                turnValue.text = LocalizationManager.GetTranslation("Demo Completed");
            }
        }
        else
        {
            turnValue.text = save.turn.ToString();
        }

        // A failed game overrides whatever turn text was set above.
        if (save.gameFailed)
        {
            turnValue.text = LocalizationManager.GetTranslation("Game Failed");
        }

        if (!save.hasDateIssues)
        {
            try
            {
                // Days fold into hours: 1 day, 3 hours, 5 minutes and 9 seconds gives "27:05:09".
                // The save date's day and month are not zero-padded.
                durationValue.text = (save.days*24 + save.hours).ToString("00")+":"+save.minutes.ToString("00")+":"+save.seconds.ToString("00");
                lastSaveValue.text = save.saveDate.Hour.ToString("00")+":"+save.saveDate.Minute.ToString("00")+":"+save.saveDate.Second.ToString("00")
                    +" - "+save.saveDate.Day+"/"+save.saveDate.Month+"/"+ save.saveDate.Year;
            }
            catch (Exception E)
            {
                // Any exception while formatting blanks both fields and is logged instead of
                // thrown.
                durationValue.text = "";
                lastSaveValue.text = "";
                Debug.Log(E);
            }
        }
        else
        {
            durationValue.text = "";
            lastSaveValue.text = "";
        }
            clickForNew.SetActive(false);
        usedSlot.SetActive(true);

        // OpenLoadGame re-enables this button after the call, while OpenNewGame leaves it
        // disabled.
        slotButton.enabled = false;
        isNew = false;
        isLoad = load;
    }

    public void InitEmpty(bool load)
    {
        clickForNew.SetActive(true);
        usedSlot.SetActive(false);

        // An empty slot is clickable only in the new-game view.
        if(load == true)
        {
            slotButton.enabled = false;

        }
        else
        {
            slotButton.enabled = true;
        }

        if(load == false)
        {
            clickForNewText.text = "<" + LocalizationManager.GetTranslation("Click to start a new game") + ">";
        }
        else
        {
            clickForNewText.text = "<"+ LocalizationManager.GetTranslation("Empty slot") + ">";
        }


        isNew = true;
        isLoad = load;
    }

    public void StartNew()
    {
        AudioController.Play("UIClick");

        // New-game path: passes the slot index to the menu and clears the global isLoading flag.
        if (isLoad == false)
        {
            MainMenuManager._manager.OpenNewGameOptions(index);
            GlobalGameManager._manager.isLoading = false;
        }
        else
        {

            // Load path, with one rule per build. Demo builds need turn below 25 and a game not
            // failed. Prerelease builds need chapter below 5 and ignore gameFailed. Other builds
            // need only a game not failed. Otherwise the click does nothing.
            if (DemoManager.demo != null)
            {
                if (save.turn < 25 && save.gameFailed == false)
                {

                    // Stops the menu music over 1 second, marks loading, starts the map music,
                    // then loads the save's slot.
                    AudioController.StopMusic(1.0f);
                    GlobalGameManager._manager.isLoading = true;

                    MainMenuManager._manager.audioManager.StartMainMapMusic();
                    SaveLoadManager._slm.LoadGame(save.slot);
                }
            }
            
            else if(PrereleaseManager.pr != null)
            {
                if(save.chapter < 5)
                {
                    AudioController.StopMusic(1.0f);
                    GlobalGameManager._manager.isLoading = true;

                    MainMenuManager._manager.audioManager.StartMainMapMusic();
                    SaveLoadManager._slm.LoadGame(save.slot);
                }
            }

            else
            {
                if (!save.gameFailed)
                {

                    AudioController.StopMusic(1.0f);
                    GlobalGameManager._manager.isLoading = true;

                    MainMenuManager._manager.audioManager.StartMainMapMusic();
                    SaveLoadManager._slm.LoadGame(save.slot);
                }
            }
        }
    }

    public void DeleteSave()
    {
        AudioController.Play("UIClick");
        // The dialog calls ConfirmDelete with the player's answer.
        MainMenuManager._manager.dialogBox.InitDialog("Are you sure you want to permanently delete this save slot?", ConfirmDelete);
    }

    public void ConfirmDelete(bool confirm)
    {
        if (confirm)
        {
            SaveLoadManager._slm.DeleteSave(save.slot);
            // Reuses the current view's load flag, so in the load view the emptied slot becomes
            // unclickable.
            InitEmpty(isLoad);
        }
    }

    public void OnPointerEnter(GameObject hovered)
    {
        string hName = hovered.name;

        switch (hName)
        {
            case "Plank":
                // The hint appears only on an empty slot in the new-game view.
                if (isNew == true && isLoad == false)
                {
                    MainMenuManager._manager.ttp.SetTooltip("Start new game");
                }
                break;

            case "DeleteButton":
                MainMenuManager._manager.ttp.SetTooltip("Delete save slot");
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        MainMenuManager._manager.ttp.HideTooltip();
    }
}

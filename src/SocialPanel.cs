/*
 * Runs the community panel. Start wires the buttons, and OpenPanel shows either the normal social
 * panel or, when Difficulty.diff.isEGXBuild is set, the EGX sign-up panel. Both open paths pause
 * the game through SpeedManager and reset the email field and opt-in toggle. The confirm button
 * writes the typed email to a local text file only when the toggle is on, then closes the EGX
 * panel. Closing reverses the pause and clears the socialPanelOpen flag.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SocialPanel : MonoBehaviour
{
    public Button socialButton;
    public Button winSocial;
    public Button loseSocial;
    public DarkPanelManager darkPanel;
    public GameObject panel;
    public Button closePanel;
    public Button steam, newsletter;
    public Button discord;
    public TextAsset storeEmail;

    public bool isEGXBuild;

    public GameObject EGXpanel;
    public Button closeEGXPanel;

    public TMP_InputField inputField;

    public Button confirmButton;

    public Toggle toggleList;

    // Start is called before the first frame update
    void Start()
    {
        // socialButton is optional, so the hover tooltip and click handler are only hooked up when
        // it is assigned; closePanel, steam, discord, newsletter and confirmButton are used
        // without a check.
        if(MouserPointerHandler.mph != null && socialButton != null)
        {
            MouserPointerHandler.mph.AddMouseTracker(socialButton.gameObject, OnPointerEnter, OnPointerExit);
        }
        if (socialButton!=null)
        {
            socialButton.onClick.AddListener(() => { OpenPanel(); });
        }
        closePanel.onClick.AddListener(() => { ClosePanel(); });
        steam.onClick.AddListener(() => { OpenSteam(); });
        discord.onClick.AddListener(() => { OpenDiscord(); });
        newsletter.onClick.AddListener(() => { OpenNewsletter(); });

        if (closeEGXPanel != null)
        {
            closeEGXPanel.onClick.AddListener(() => { CloseEGXPanel(); });
        }

        confirmButton.onClick.AddListener(() =>
        {
            SaveToFile();
        });
    }

    void OnPointerEnter(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.SetTooltip("Join our Community");
    }

    void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    public void OpenPanel()
    {
        if (!Difficulty.diff.isEGXBuild)
        {
            panel.SetActive(true);
            darkPanel.Open();
            AudioController.Play("UIClick");
            // Unlike OpenEGXPanel, this path works when no SpeedManager instance exists; pausing
            // is then skipped.
            if (SpeedManager._sm != null)
            {
                SpeedManager._sm.SystemPause();
                SpeedManager._sm.socialPanelOpen = true;
            }
            // Clearing the text and showing the placeholder on every open means a previous entry
            // is never shown again; the toggle starts off, so nothing is saved by default.
            inputField.placeholder.enabled = true;
            inputField.text = "";

            toggleList.isOn = false;
        }
        else
        {
            OpenEGXPanel();
        }
    }

    public void ClosePanel()
    {
        panel.SetActive(false);
        darkPanel.Close();

        if (SpeedManager._sm != null)
        {
            SpeedManager._sm.socialPanelOpen = false;
            SpeedManager._sm.SystemUnpause();
        }

        AudioController.Play("UIClick");
    }

    public void OpenEGXPanel()
    {
        EGXpanel.SetActive(true);
        darkPanel.Open();
        SpeedManager._sm.SystemPause();
        AudioController.Play("UIClick");
        SpeedManager._sm.socialPanelOpen = true;

        inputField.placeholder.enabled = true;
        inputField.text = "";

        toggleList.isOn = false;
    }

    public void CloseEGXPanel()
    {
        EGXpanel.SetActive(false);
        darkPanel.Close();
        SpeedManager._sm.socialPanelOpen = false;
        SpeedManager._sm.SystemUnpause();
        AudioController.Play("UIClick");
    }

    public void OpenDiscord()
    {
        Application.OpenURL("http://community.example/discord");
        AudioController.Play("UIClick");
    }

    public void OpenSteam()
    {
        Application.OpenURL("http://store.example/game");
        AudioController.Play("UIClick");
    }

    public void OpenNewsletter()
    {
        Application.OpenURL("http://news.example/signup");
        AudioController.Play("UIClick");
    }

    public void SaveToFile(string email)
    {
        string path = @"C:\EiR\mailingList";
        if (File.Exists(path))
        {
            // Writes one address per line: appends to an existing file, otherwise creates it with
            // the first entry.
            File.AppendAllText(path, email + System.Environment.NewLine);
        }
        else
        {
            using (StreamWriter sw = File.CreateText(path))
            {
                sw.WriteLine(email);
            }
        }

    }

    public void ToggleToggle()
    {
    }

    public void SaveToFile()
    {
        // With the toggle off, pressing confirm does nothing and the panel stays open.
        if (toggleList.isOn)
        {
            SaveToFile(inputField.text);
            CloseEGXPanel();
        }
    }

    void Update()
    {
       
    }
}

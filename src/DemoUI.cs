/*
 * Shows end-of-demo and end-of-prerelease panels over a dark overlay, then plays victory music and
 * logs an analytics event when either one ends. Start wires each panel's buttons to return to the
 * main menu or to open external pages. It then hides both panels until DemoOver or PreReleaseOver
 * shows one. The static reference is not marked to survive scene loads.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

using TMPro;

public class DemoUI : MonoBehaviour {
    public static DemoUI demo;

    // Demo Over
        public DarkPanelManager darkPanel;
        public Button button;
        public GameObject panel;
        public Button discordButton;
        public Button newsletterButton;
        public Button steamButton;

    // Prerelease Over
        public DarkPanelManager darkPanelPrerelease;
        public Button buttonPrerelease;
        public GameObject panelPrerelease;
        public Button discordButtonPrerelease;
        public Button newsletterButtonPrerelease;

    void Awake() {
        if (demo == null) {
            demo = this;
        } else {
            if (demo != this) {
                Destroy(this.gameObject);
            }
        }
    }

    void Start() {
        button.onClick.AddListener(() => {
            ReturnToMainMenu();
        });
        discordButton.onClick.AddListener(() => {
            Discord();
        });
        newsletterButton.onClick.AddListener(() => {
            Newsletter();
        });
        steamButton.onClick.AddListener(() => {
            Steam();
        });
        panel.SetActive(false);

        // The prerelease panel gets no store button, only the return, Discord and newsletter
        // actions.
        buttonPrerelease.onClick.AddListener(() => {
            ReturnToMainMenu();
        });
        discordButtonPrerelease.onClick.AddListener(() => {
            Discord();
        });
        newsletterButtonPrerelease.onClick.AddListener(() => {
            Newsletter();
        });
        panelPrerelease.SetActive(false);
    }

    public void PreReleaseOver() {
        // The panel fields are null-checked, but TacticalMapManager.tmm and its audioManager are
        // not, so both must exist when this runs.
        if (darkPanelPrerelease != null) {
            darkPanelPrerelease.Open();
        }
        if (panelPrerelease != null) {
            panelPrerelease.SetActive(true);
        }

        TacticalMapManager.tmm.audioManager.PlayVictoryMusic();

        // Sends the event with an empty parameter dictionary, so only the event name is recorded.
        Analytics.CustomEvent("PreReleaseEnd", new Dictionary<string, object>());
    }

    public void DemoOver() {
        if (darkPanel != null) {
            darkPanel.Open();
        }
        if (panel != null) {
            panel.SetActive(true);
        }

        TacticalMapManager.tmm.audioManager.PlayVictoryMusic();

        Analytics.CustomEvent("CampaignEnd", new Dictionary<string, object>());
    }

    public void ReturnToMainMenu() {
        AudioController.Play("UIClick");
        // Stops the victory music before handing over to the tactical map manager's own return to
        // the main menu.
        TacticalMapManager.tmm.audioManager.StopVictoryMusic();
        TacticalMapManager.tmm.ReturnToMainMenu();
    }

    public void Discord() {
        // Each link method opens the page first and then plays the click sound.
        Application.OpenURL("http://chat.example/invite");
        AudioController.Play("UIClick");
    }

    public void Steam() {
        Application.OpenURL("http://links.example/store");
        AudioController.Play("UIClick");
    }

    public void Newsletter() {
        Application.OpenURL("http://links.example/newsletter");
        AudioController.Play("UIClick");
    }
}

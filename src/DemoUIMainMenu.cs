/*
 * Shows a demo notice panel whose text is looked up under the DEMO_0 localization key each time
 * the panel opens, and hides the panel again when the close button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoUIMainMenu : MonoBehaviour {
    public Button closeButton;
    public GameObject panel;
    public TMPro.TextMeshProUGUI text;

    void Start() {
        closeButton.onClick.AddListener(() => {
            ClosePanel();
        });
    }

    public void OpenPanel() {
        panel.SetActive(true);
        text.text = I2.Loc.LocalizationManager.GetTranslation("DEMO_0", true, 0, true, false, null, null);
    }

    public void ClosePanel() {
        panel.SetActive(false);
    }
}

using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>04_BattleMap: the screen's edges that pan the camera, the battle's settings menu and the battle's modifiers panel.</summary>
    static void BattlePanels()
    {
        // The area over the whole screen that pans the camera while the mouse is at its edge.
        Add("MouseMoverArea", typeof(RectTransform), typeof(MouseMoverArea));
        // The settings menu holds its buttons; its settings panel, closed until its settings button opens it, holds the
        // options' buttons and their tickers.
        SceneFiller.Panels.Add("SettingsMenuManager.battleSettings");
        foreach (string button in new[] { "continueButton", "modifiersButton", "encyclopediaButton", "loadButton", "soundMusicButton", "settingsButton", "leaveButton" })
            SceneFiller.Outside.Add("SettingsMenuManager." + button);
        var settings = Add("SettingsMenuManager", typeof(RectTransform), typeof(SettingsMenuManager)).GetComponent<SettingsMenuManager>();
        // The camera shake's option, whose button the scene wires to its toggle.
        settings.b4 = UI(settings, "b4", typeof(Button)).GetComponent<Button>();
        settings.b4.onClick.AddListener(settings.ToggleCamshake);
        // The modifiers panel: its toggle button, and its frame (which its animator's "open" and "close" bring on and off the
        // screen) with the battle's description, each value in its named row, and the close button.
        var modifiers = Add("ModifiersPanel", typeof(RectTransform), typeof(ModifiersPanel)).GetComponent<ModifiersPanel>();
        modifiers.togglePanelButton = UI(modifiers, "ModifiersButton", typeof(Button)).GetComponent<Button>();
        var frame = UI(modifiers, "ModifiersFrame");
        frame.SetActive(false);
        modifiers.description = Child(frame, "description").AddComponent<Text>();
        modifiers.moral = Child(Child(frame, "Moral"), "moral").AddComponent<Text>();
        modifiers.health = Child(Child(frame, "Health"), "health").AddComponent<Text>();
        modifiers.speed = Child(Child(frame, "Speed"), "speed").AddComponent<Text>();
        modifiers.timer = Child(Child(frame, "Timer"), "timer").AddComponent<Text>();
        modifiers.closePanelButton = UI(frame.transform, "Button", typeof(Button)).GetComponent<Button>();
        Triggers(modifiers.gameObject, () => modifiers.panelAnimator, "open", "close", on => frame.SetActive(on));
    }
}

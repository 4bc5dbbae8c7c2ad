using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>01_MainMenu: the menu, its three save slots and the panels it opens.</summary>
    static void MenuScenes()
    {
        EngineHost.RegisterScene("01_MainMenu", () =>
        {
            Camera();
            var menu = Add("MainMenuManager", typeof(MainMenuManager)).GetComponent<MainMenuManager>();
            menu.saveSlots = new List<SaveSlotUIElement>();
            for (int i = 0; i < 3; i++)
                menu.saveSlots.Add(Add("SaveSlot_" + i, typeof(SaveSlotUIElement)).GetComponent<SaveSlotUIElement>());
        });
    }
}

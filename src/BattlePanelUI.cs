using UnityEngine;

/// <summary>
/// Panel slot kept by TacticalGUIManager as battleUI. No script calls it; battles are shown by
/// FullBattlePanel.
/// </summary>
public class BattlePanelUI : MonoBehaviour
{
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This Class manages the dynamic military labels that appears in each province to indicate a modification in the atk or def values, 
/// dependening if there is a event unfolding or is the player who is modifying the labels
/// </summary>
public class MilitaryLabelsManager : MonoBehaviour
{

    /// <summary>
    /// Null until InitCompletedEvent fires; every method below needs InitCall to have run first.
    /// </summary>
    public Dictionary<int, MilitaryLabelsElement> militaryLabels;

    #region Inits and Instances
    /// <summary>
    /// Basic update to call the initialization of any value that is taken from xml
    /// </summary>
    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    /// <summary>
    /// Initialization of fixed values, such as the position
    /// </summary>
    public void InitDependencies()
    {
        // Registers the callback overload below, which takes the event argument, not this method
        // again.
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    /// <summary>
    /// Callback initialization of the ui
    /// </summary>
    void InitCall(InitCompletedEvent e)
    {
        // The dictionary is created before the children register themselves, since InitLabel adds
        // to it directly.
        militaryLabels = new Dictionary<int, MilitaryLabelsElement>();
        // Resets the container to the parent's anchor so the labels line up with the map.
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        foreach (MilitaryLabelsElement tag in gameObject.GetComponentsInChildren<MilitaryLabelsElement>())
        {
            // Init each label to the dictionary in the manager
            tag.InitLabel();
        }

    }

    /// <summary>
    /// Callback initialization of its dependencies
    /// </summary>
    /// <param name="e"></param>
    void InitDependencies(InitDependenciesEvent e)
    {
        TacticalGUIManager.tgm.mlm = this;

    }

    // Start is called before the first frame update
    void Start()
    {
    }

    #endregion


    /// <summary>
    /// Function to call when switching to atk/res/espionage view 
    /// </summary>
    public void ShowPlayerMilitaryLabels(int type)
    {
        // 0 shows attack, 1 espionage, 2 attack plus defence; any other value changes nothing.
        // Labels of non-player provinces are left as they are.
        switch (type)
        {
            case 0:
                foreach (KeyValuePair<int, MilitaryLabelsElement> kvp in militaryLabels)
                {
                    if (GameDataManager._gm.IsPlayerProvince(kvp.Key))
                    {
                        kvp.Value.ActivateAttack();
                    }
                }
                break;

            case 1:
                foreach (KeyValuePair<int, MilitaryLabelsElement> kvp in militaryLabels)
                {
                    if (GameDataManager._gm.IsPlayerProvince(kvp.Key))
                    {
                        kvp.Value.ActivateScout();
                    }
                }
                break;

            case 2:
                foreach (KeyValuePair<int, MilitaryLabelsElement> kvp in militaryLabels)
                {
                    if (GameDataManager._gm.IsPlayerProvince(kvp.Key))
                    {
                        kvp.Value.ActivateReinforcements();
                    }
                }
                break;

            default:
                break;
        }
        
    }

    /// <summary>
    /// Modifies an especific label that has been signed to be to modify
    /// </summary>
    /// <param name="province">Province label to modify</param>
    /// <param name="modifierAttack">Attack value to move</param>
    /// <param name="modifierDefense">Defense value to move</param>
    public void ModifyLabel(int province, int modifierAttack, int modifierDefense)
    {
        // Throws KeyNotFoundException when no label is registered for the province.
        militaryLabels[province].ModLabel(modifierAttack, modifierDefense);
    }

    /// <summary>
    /// Restores de default value in a province, if previousy modified for a event
    /// </summary>
    /// <param name="province">Province label to restore</param>
    public void RestoreLabel(int province)
    {
        militaryLabels[province].Restore();
    }

    /// <summary>
    /// Hide every label visible, for transitions
    /// </summary>
    public void HidePlayerLabels()
    {
        foreach(KeyValuePair<int, MilitaryLabelsElement> kvp in militaryLabels)
        {
            // Fade out if visible
            if (kvp.Value.visible)
            {
                kvp.Value.HideLabel();
            }
        }
    }

    #region updateEvents

    /// <summary>
    /// A method that calls ever frame to evaluate a game opbject behavior
    /// </summary>
    void Update()
    {

    }

    #endregion
}

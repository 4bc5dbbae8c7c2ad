/*
 * Shows one rebellious event in a panel over a dark backdrop and explains its icons through hover
 * tooltips. Start registers the panel with TacticalGUIManager.tgm, wires the close button and the
 * hover trackers, then hides the panel. OpenEventPanel fills the header, description and footer
 * from localization terms built from the event name. It shows one icon slot per effect other than
 * duration, writes each effect's icon and value into its slot, and records a label and value per
 * slot in effectsValues. OnPointerEnter later reads effectsValues and the stored event by the
 * hovered object's name, so Start and then OpenEventPanel must have run before any tooltip can
 * appear.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Rebellion;
using I2.Loc;

/// <summary>
/// Every public image and text field is assigned in the inspector. The four effect slots are
/// numbered 1 to 4 and are addressed through explicit switches on that number rather than through
/// an array, so adding a fifth slot means touching every switch below.
/// </summary>
public class EventPanelUI : MonoBehaviour
{
    public Image picture;

    /// <summary>
    /// Its GameObject is hover-tracked in Start and must be named Seriousness for OnPointerEnter to
    /// show its tooltip.
    /// </summary>
    [Header("Header")]
    public Image seriousness;
    public TextMeshProUGUI eventName;
    public TextMeshProUGUI description;

    [Header("Effects")]
    public TextMeshProUGUI effectsDescription;
    /// <summary>
    /// Slots effect1 to effect4 pair with effectValue1 to effectValue4; each slot's GameObject must
    /// be named Effect1 to Effect4 to match the cases in OnPointerEnter.
    /// </summary>
    public Image effect1;
    public TextMeshProUGUI effectValue1;
    public Image effect2;
    public TextMeshProUGUI effectValue2;
    public Image effect3;
    public TextMeshProUGUI effectValue3;
    public Image effect4;
    public TextMeshProUGUI effectValue4;

    [Header("Footer")]
    public TextMeshProUGUI duration;
    public Button closeButton;

    /// <summary>
    /// Event last passed to OpenEventPanel. ClosePanel leaves it in place, and OnPointerEnter reads
    /// its seriousness for the tooltip.
    /// </summary>
    private RebelliousEvent ev;
    /// <summary>
    /// Opened at the start of OpenEventPanel and closed in ClosePanel, so it is shown exactly while
    /// this panel is.
    /// </summary>
    public DarkPanelManager darkPanel;

    /// <summary>
    /// Maps an effect slot number, counted from 1, to a pair of tooltip label and displayed value.
    /// The label is a localization term. The dictionary is created in Start and rebuilt on every
    /// OpenEventPanel, so Start must run before the first open or Clear will fail on a null
    /// dictionary.
    /// </summary>
    Dictionary<int, KeyValuePair<string, string>> effectsValues; 


    /// <summary>
    /// Unity calls Start only once, the first time the object is active. The panel therefore has to
    /// be active when the scene loads for this registration to happen, and it hides itself at the
    /// end.
    /// </summary>
    private void Start()
    {
        // Publishes this instance so other code can reach the panel through
        // TacticalGUIManager.tgm.
        TacticalGUIManager.tgm.eventGUI = this;
        effectsValues = new Dictionary<int, KeyValuePair<string, string>>();

        // The close button routes to ClosePanel, the same path other code can call directly.
        closeButton.onClick.AddListener(() => { ClosePanel(); });

        //Add mouse events
        MouserPointerHandler.mph.AddMouseTracker(seriousness.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(effect1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(effect2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(effect3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(effect4.gameObject, OnPointerEnter, OnPointerExit);
        // The tracker goes on the duration text's parent rather than on the text itself, which is
        // why OnPointerEnter matches the name Duration on that parent.
        MouserPointerHandler.mph.AddMouseTracker(duration.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

        // Hidden until OpenEventPanel activates it again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills every part of the panel from reb and shows it. Text comes from three localization
    /// terms: the event name itself, the name plus _DESC, and the name plus _EFF. A literal
    /// backslash followed by n in a translation is turned into a real line break.
    /// </summary>
    public void OpenEventPanel(RebelliousEvent reb)
    {
        ev = reb;
        darkPanel.Open();
        Sprite seriousnessImage = null;
        // The icon lookup is keyed by the numeric seriousness, the same value OnPointerEnter later
        // maps to the words Low through Extreme.
        seriousnessImage = Ico._i.EventSeriousness(ev.seriousness);
        eventName.text = LocalizationManager.GetTranslation(ev.name);
        seriousness.sprite = seriousnessImage;
        description.text = LocalizationManager.GetTranslation(ev.name + "_DESC").Replace(@"\n", "\n"); ;
        effectsDescription.text = LocalizationManager.GetTranslation(ev.name + "_EFF").Replace(@"\n", "\n"); ;

        // For an instant event the duration text is not written, so it keeps whatever it held
        // before.
        if (!ev.instantEvent)
        {
            duration.text = ev.duration.ToString();
        }

        // Cleared before refilling, because the Add calls below throw on a slot number left over
        // from the previous event.
        effectsValues.Clear();

        //Hago que solo aparezca el número de efectos necesarios
        switch (ev.effects.Count - 1) //hay que tener en cuenta la duración, por eso menos 1
        {
            // Example: an event with a resources effect, a duration effect and a happiness effect
            // has a count of 3, so case 2 shows slots 1 and 2 and hides 3 and 4. When the count
            // minus one is below 0 or above 4 no case matches, and slot visibility stays as the
            // previous event left it.
            case 0:
                effect1.gameObject.SetActive(false);
                effect2.gameObject.SetActive(false);
                effect3.gameObject.SetActive(false);
                effect4.gameObject.SetActive(false);
                break;
            case 1:
                effect1.gameObject.SetActive(true);
                effect2.gameObject.SetActive(false);
                effect3.gameObject.SetActive(false);
                effect4.gameObject.SetActive(false);
                break;
            case 2:
                effect1.gameObject.SetActive(true);
                effect2.gameObject.SetActive(true);
                effect3.gameObject.SetActive(false);
                effect4.gameObject.SetActive(false);
                break;
            case 3:
                effect1.gameObject.SetActive(true);
                effect2.gameObject.SetActive(true);
                effect3.gameObject.SetActive(true);
                effect4.gameObject.SetActive(false);
                break;
            case 4:
                effect1.gameObject.SetActive(true);
                effect2.gameObject.SetActive(true);
                effect3.gameObject.SetActive(true);
                effect4.gameObject.SetActive(true);
                break;
        }

        // Next free slot, starting at 1. It is also the key written into effectsValues, which
        // keeps each tooltip in step with the slot whose icon it describes.
        int effectCounter = 1;
        Sprite sprite;

        // Each recognised effect sets the icon and value text of slot effectCounter and records
        // the tooltip pair for it. Rate effects show the value with a percent sign;
        // level-destruction effects show a bare count. Continuing the example: resources 10 fills
        // slot 1 with 10%, duration is skipped, and happiness -5 fills slot 2 with -5%, leaving
        // effectsValues with keys 1 and 2.
        foreach (EffectModifier effect in ev.effects)
        {
            switch (effect.effectName)
            {
                case "resources":
                    sprite = Ico._i.variousMainMap["Resources"];
                    // The tooltip label is stored as an English phrase and only passed to
                    // LocalizationManager.GetTranslation on hover, so each label must exist as a
                    // term.
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string> ("Resources production", effect.effectValue.ToString() + "%"));
                    // Beyond slot 4 no case matches, so the effect gets no icon or text but still
                    // gets an effectsValues entry.
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                // The level-destruction effects here and under quarry, logging_camp and
                // destruction show a plain count, with no percent sign, in both the slot and the
                // tooltip.
                case "iron_mine":
                    sprite = Ico._i.variousMainMap["DestroyMine"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Mine levels destroyed", effect.effectValue.ToString()));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString();
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString();
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString();
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString();
                            break;
                    }
                    break;

                case "quarry":
                    sprite = Ico._i.variousMainMap["DestroyQuarry"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Quarry levels destroyed", effect.effectValue.ToString()));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString();
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString();
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString();
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString();
                            break;
                    }
                    break;

                case "logging_camp":
                    sprite = Ico._i.variousMainMap["DestroyLumberjack"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Logging camp levels destroyed", effect.effectValue.ToString()));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString();
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString();
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString();
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString();
                            break;
                    }
                    break;
                    
                // Happiness, authority, research, rebellious_activity and food take their icons
                // from the province stat set, while the production effects below use the resource
                // icons.
                case "happiness":
                    sprite = Ico._i.provinceStats["Happiness"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Happiness", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                case "authority":
                    sprite = Ico._i.provinceStats["Authority"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Authority", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                case "research":
                    sprite = Ico._i.provinceStats["Research"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Research", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                case "rebellious_activity":
                    sprite = Ico._i.provinceStats["Rebellion"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Rebellion", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                case "iron_production":
                    sprite = Ico._i.resources["Iron"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Iron production", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                case "wood_production":
                    sprite = Ico._i.resources["Wood"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Wood production", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                case "stone_production":
                    sprite = Ico._i.resources["Stone"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Stone production", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;


                // Gold uses the same percent format and resource icon set as the other production
                // effects.
                case "gold":
                    sprite = Ico._i.resources["Gold"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Gold production", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                case "food":
                    sprite = Ico._i.provinceStats["Food"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Food", effect.effectValue.ToString() + "%"));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString() + "%";
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString() + "%";
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString() + "%";
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString() + "%";
                            break;
                    }
                    break;

                // The generic destruction effect uses its own icon from the main map set and, like
                // the other destruction cases, a bare count.
                case "destruction":
                    sprite = Ico._i.variousMainMap["DestroyAssets"];
                    effectsValues.Add(effectCounter, new KeyValuePair<string, string>("Levels of assets destroyed", effect.effectValue.ToString()));
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.sprite = sprite;
                            effectValue1.text = effect.effectValue.ToString();
                            break;
                        case 2:
                            effect2.sprite = sprite;
                            effectValue2.text = effect.effectValue.ToString();
                            break;
                        case 3:
                            effect3.sprite = sprite;
                            effectValue3.text = effect.effectValue.ToString();
                            break;
                        case 4:
                            effect4.sprite = sprite;
                            effectValue4.text = effect.effectValue.ToString();
                            break;
                    }
                    break;

                // "duration" takes no slot, so it leaves the slot at the current index untouched
                // for the next known effect.
                case "duration":
                    break;

                // The counter still advances below, so later effects skip this hidden slot and no
                // tooltip entry exists for it. A hidden slot cannot be hovered, which keeps
                // OnPointerEnter from looking up the missing key.
                default:
                    //si el efecto no se ha usado, desactivar su slot;
                    //no suponemos nada porque puede haber más de 4 efectos en un printEffects, los cuales son ignorados por la GUI
                    switch (effectCounter)
                    {
                        case 1:
                            effect1.gameObject.SetActive(false);
                            break;
                        case 2:
                            effect2.gameObject.SetActive(false);
                            break;
                        case 3:
                            effect3.gameObject.SetActive(false);
                            break;
                        case 4:
                            effect4.gameObject.SetActive(false);
                            break;
                    }
                    break;
            }

            // Only duration leaves the counter in place, so the slots around it stay contiguous.
            if (effect.effectName != "duration")
            {
                effectCounter++;
            }
        }

        // Records which event is on screen; ClosePanel resets this to 0.
        TacticalGUIManager.tgm.openEvent = ev.ID;
        TacticalGUIManager.tgm.eventPanelOpen = true;
        // Moves the panel back to its anchor's origin on every open, whatever position it had
        // before.
        gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Undoes the visible state and the flags set by OpenEventPanel. ev and effectsValues are left
    /// untouched until the next open.
    /// </summary>
    public void ClosePanel()
    {
        darkPanel.Close();
        TacticalGUIManager.tgm.eventPanelOpen = false;
        TacticalGUIManager.tgm.openEvent = 0;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks the tooltip by the hovered object's name, so renaming any tracked object in the scene
    /// silently drops its tooltip. Effect tooltips read effectsValues by slot number, which depends
    /// on that slot having been filled by the last OpenEventPanel.
    /// </summary>
    private void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Effect1":
                // The label is translated and the value is appended after a colon. For slot 1 in
                // the example this gives the translation of Resources production, followed by ":
                // 10%".
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { LocalizationManager.GetTranslation(effectsValues[1].Key), ": " + effectsValues[1].Value });
                break;
            case "Effect2":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { LocalizationManager.GetTranslation(effectsValues[2].Key), ": " + effectsValues[2].Value }); 
                break;
            case "Effect3":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { LocalizationManager.GetTranslation(effectsValues[3].Key), ": " + effectsValues[3].Value }); 
                break;
            case "Effect4":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { LocalizationManager.GetTranslation(effectsValues[4].Key), ": " + effectsValues[4].Value }); 
                break;
            case "Seriousness":
                string seriousnessString = "";
                // Seriousness 0 to 3 maps to Low, Average, High and Extreme, and any other value
                // leaves the string empty. These words are passed to SetTooltip as they are,
                // without going through LocalizationManager here.
                switch (ev.seriousness)
                {
                    case 0:
                        seriousnessString = "Low";
                        break;
                    case 1:
                        seriousnessString = "Average";
                        break;
                    case 2:
                        seriousnessString = "High";
                        break;
                    case 3:
                        seriousnessString = "Extreme";
                        break;
                }
                TacticalGUIManager.tgm.mmttp.SetTooltip(seriousnessString);
                break;
            case "Duration":
                // Passes the template and the displayed turn count as separate arguments. The
                // count is whatever text OpenEventPanel last wrote, which for an instant event may
                // come from an earlier event.
                TacticalGUIManager.tgm.mmttp.SetTooltip("Remaining turns: #A", duration.text);
                break;
        }
    }

    /// <summary>
    /// Hides the tooltip on leaving any tracked object, whatever its name.
    /// </summary>
    private void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }

    

    private void Update()
    {
        
    }
}

/*
 * Loads consequence messages from an XML resource into two tables keyed by id, then builds
 * localized report panels for officer actions. LoadXMLConsequences, reached through Init, fills
 * texts and imagesPaths. Each action method looks up fixed ids and translates the stored key
 * through LocalizationManager. It replaces the #A, #B and #C placeholders with officer names and
 * numbers, then passes the text and a sprite loaded from the matching image path to the shared
 * consequences UI. Init must run before any action method, because both tables are null until
 * then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml;
using Vectrosity;
using I2.Loc;

public class ActionConsequencesManager : MonoBehaviour {

    /// <summary>
    /// Localization keys by consequence id. Each action method reads fixed ids, so the XML must
    /// define every id those methods use.
    /// </summary>
    public Dictionary<int, string> texts;
    /// <summary>
    /// Resources paths of the panel images, keyed by the same ids as texts.
    /// </summary>
    public Dictionary<int, string> imagesPaths;

    public void LoadXMLConsequences()
    {
        texts = new Dictionary<int, string>();
        imagesPaths = new Dictionary<int, string>();

        TextAsset xmlRawFile = (TextAsset)Resources.Load("TacticalMap/DataFiles/Consequences");
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlRawFile.text);
        // Each child of the root element is one consequence, and its own children are id,
        // imagePath and text nodes.
        XmlNodeList consequences = xmlDoc.FirstChild.ChildNodes;

        // id is declared outside the loops and passed by ref, so it persists across nodes and
        // consequences. An id node must come before the imagePath and text it labels, and a
        // consequence with no id node reuses the previous id.
        int id = 0;
        foreach (XmlNode cons in consequences)
        {
            XmlNodeList info = cons.ChildNodes;
            foreach (XmlNode inf in info)
            {
                RefreshXML(inf, ref id);
            }
        }
    }

    void RefreshXML(XmlNode inf, ref int id)
    {
        switch (inf.Name)
        {
            case "id":
                id = int.Parse(inf.InnerText);
                break;
            case "imagePath":
                // Dictionary.Add throws on a key that is already present, so each id may carry
                // only one imagePath and one text.
                imagesPaths.Add(id, inf.InnerText);
                break;
            case "text":
                texts.Add(id, inf.InnerText);
                break;
        }
    }

    public void Init()
    {
        LoadXMLConsequences();
    }

    public void Bribed(Officer off, int value, int duration)
    {
        // Placeholders are replaced after translation, so the translated text itself must contain
        // #A for the family name, #B for the value and #C for the duration.
        string complete = LocalizationManager.GetTranslation(texts[0]);
        complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
        complete = complete.Replace("#B", value.ToString());
        complete = complete.Replace("#C", duration.ToString());
        TacticalGUIManager.tgm.consequencesUI.OpenPanel(complete,Resources.Load<Sprite>(imagesPaths[0]));
    }

    public void Investigate(Officer off, int decrease)
    {
        // When loyalty is revealed, the loyalty is refreshed first so that id 1 shows the current
        // value and descriptor. Otherwise id 2 reports the decrease.
        if (off.loyaltyRevealed)
        {
            off.RefreshLoyalty();
            string complete = LocalizationManager.GetTranslation(texts[1]);
            complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
            complete = complete.Replace("#B", off.GetLoyalty().ToString());
            complete = complete.Replace("#C", off.loyaltyDescriptor);
            TacticalGUIManager.tgm.consequencesUI.OpenPanel(complete, Resources.Load<Sprite>(imagesPaths[1]));
        }
        else
        {
            string complete = LocalizationManager.GetTranslation(texts[2]);
            complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
            complete = complete.Replace("#B", decrease.ToString());
            TacticalGUIManager.tgm.consequencesUI.OpenPanel(complete, Resources.Load<Sprite>(imagesPaths[2]));
        }
    }

    public void Betrayal(Officer off, int stolenGold)
    {
        // Non-governors use id 5. Governors use id 6, which also names their translated province.
        if (!off.isGovernor)
        {
            string complete = LocalizationManager.GetTranslation(texts[5]);
            complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
            complete = complete.Replace("#B", stolenGold.ToString());
            TacticalGUIManager.tgm.consequencesUI.OpenPanel(complete, Resources.Load<Sprite>(imagesPaths[5]));
        }
        else
        {
            string complete = LocalizationManager.GetTranslation(texts[6]);
            complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
            complete = complete.Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(off.province)));
            complete = complete.Replace("#C", stolenGold.ToString());
            TacticalGUIManager.tgm.consequencesUI.OpenPanel(complete, Resources.Load<Sprite>(imagesPaths[6]));
        }
    }

    public void Execution(Officer off, bool success, int relationsDamage)        
    {
        if (success)
        {
            string complete = "";
            // An officer whose faction is the literal string "None" gets id 7 with only the name
            // filled in. Both successful outcomes use image 3, and a failed execution uses id 4.
            if (off.faction != "None")
            {
                complete = LocalizationManager.GetTranslation(texts[3]);
                complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
                complete = complete.Replace("#B", LocalizationManager.GetTranslation(off.faction));
                complete = complete.Replace("#C", relationsDamage.ToString());
            }
            else
            {
                complete = LocalizationManager.GetTranslation(texts[7]);
                complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
            }
            TacticalGUIManager.tgm.consequencesUI.OpenPanel(complete, Resources.Load<Sprite>(imagesPaths[3]));
        }
        else
        {
            string complete = LocalizationManager.GetTranslation(texts[4]);
            complete = complete.Replace("#A", LocalizationManager.GetTranslation(off.familyName));
            TacticalGUIManager.tgm.consequencesUI.OpenPanel(complete, Resources.Load<Sprite>(imagesPaths[4]));
        }
    }

	// Update is called once per frame
	void Update () {
		
	}
}

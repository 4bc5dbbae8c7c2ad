using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// This Class manages the missions that appear during the game
/// </summary>
public class MissionManager : MonoBehaviour
{
    #region Instance
    // Static singleton instance
    public static MissionManager mm;

    #endregion

    #region Mission Data

    // Missions dicc, containing all of the missions
    public Dictionary<int, Mission> missionsData;

    /// <summary>
    /// Kept as a field, so it holds the most recently loaded dialogue document.
    /// </summary>
    private XmlDocument dialogueDiagram;
    #endregion

    #region Init

    void Awake()
    {
        // Here we save our singleton instance
        mm = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Created in Start, so it is null for any caller that runs before this object's first
        // frame.
        missionsData = new Dictionary<int, Mission>(); 
    }

    #endregion

    #region Fuctions

    /// <summary>
    /// EFunction thatchecks that any missions has to appear on this new turn
    /// </summary>
    public void NewTurn()
    {

    }

    #endregion


    // Update is called once per frame
    void Update()
    {
        
    }

    #region XML
    /// <summary>
    /// Intentionally empty body; no mission data is loaded here.
    /// </summary>
    public void LoadXMLMissionsData()
    {
    }

    /// <summary>
    /// Creates a Dialogue object from an XML file 
    /// </summary>
    /// <param name="dialogue">Name of the XML file to decode</param>
    /// <returns>The Dialogue object with the file info</returns>
    public Dialogue LoadDialogue(string dialogue)
    {
        // Read the text load for that file path
        TextAsset file = (TextAsset)Resources.Load("TacticalMap/DataFiles/Dialogues/" + dialogue);

        // Load the XML
        dialogueDiagram = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities.
        dialogueDiagram.XmlResolver = null;

        // A parse error is only logged; the method then carries on with whatever the document
        // holds, which may be empty and fail at FirstChild.
        try
        {
            // Throws NullReferenceException if no TextAsset exists at that Resources path, because
            // file is null.
            dialogueDiagram.LoadXml(file.text);
        }
        catch (XmlException e)
        {
            Debug.Log(e.LineNumber + ":" + e.LinePosition + " -> " + e.Message);
        }

        // Start reading from root file
        XmlNodeList allDialogue = dialogueDiagram.FirstChild.ChildNodes;

        // Create auxiliar Dialogue
        Dialogue newDialogue = new Dialogue();

        // Aux path
        string mission;
       

        // Split me the path info
        mission = dialogue.Split('/')[1];

        // IN SO I CAN USE IN IN MULTIPLE INSTANCES
        string currEntryID = "";
        // Both ids outlive a single entry, so a child that comes before the id attribute reuses
        // the previous entry's or choice's id.
        string currChoiceID = "";

        // Iterate still every Dialogue child
        foreach (XmlNode me in allDialogue)
        {
            // Check which child am I
            string myName = me.Name;


            switch (myName)
            {
                // Speakers XML node
                case "speakers":

                    // Create a unique id for each speaker identification
                    int speakerID = 0;

                    // For each speaker
                    foreach (string speaker in me.InnerText.Split(','))
                    {
                        // Insert them in the Dialogue
                        newDialogue.speakers.Add(speakerID, speaker);
                        // Speakers are numbered in file order from 0, e.g. "A,B" gives 0→A and
                        // 1→B; text is not trimmed, so spaces after commas stay.
                        speakerID++;
                    }

                    break;

                // Skippable XML node
                case "skippable":
                    // bool.Parse accepts only "True"/"False" in any case, with surrounding spaces;
                    // anything else throws.
                    newDialogue.skippable = bool.Parse(me.InnerText);
                    break;
                // Side of the speaker XML node
                case "startingSide":
                    newDialogue.startingSide = int.Parse(me.InnerText);
                    break;

                // Entries XML Node
                case "entries":

                    // Sees all the entries in that node
                    foreach (XmlNode entry in me.ChildNodes)
                    {
                        // Create a new DialogueEntry
                        DialogueEntry newDialEntry = new DialogueEntry();

                        // Check for its atributes
                        foreach (XmlAttribute atr in entry.Attributes)
                        {
                            // What atribute is this
                            myName = atr.Name;

                            // Mandatory atributes:
                            switch (myName)
                            {
                                case "id":
                                    // currEntryID keeps the raw attribute text, so "07" gives ID 7
                                    // but key suffix "07".
                                    newDialEntry.ID = int.Parse(atr.Value);
                                    currEntryID = atr.Value;
                                    break;

                                case "bound":
                                    string[] bounds = atr.Value.Split('-');
                                    // The bound must be two dash-separated integers, e.g. "2-5"
                                    // gives (2, 5); a negative number breaks the split.
                                    newDialEntry.boundSource = new KeyValuePair<int, int>(int.Parse(bounds[0]), int.Parse(bounds[1]));
                                    break;

                                default:
                                    break;
                            }
                        }

                        // Once all the atributes are processed, taht means we have everything for the DialogueEntry
                        // Let's see her content
                        foreach (XmlNode me_child in entry.ChildNodes)
                        {
                            // Check for its name
                            myName = me_child.Name;

                            // Mandatory: Text and Speaker
                            switch (myName)
                            {
                                case "speaker":
                                    newDialEntry.speaker = me_child.InnerText;
                                    break;

                                case "attitude":
                                    newDialEntry.attitude = me_child.InnerText;
                                    break;

                                case "next":
                                    newDialEntry.next = int.Parse(me_child.InnerText);
                                    break;

                                case "entry":
                                    // Check if prediction is in a node
                                    XmlAttributeCollection mychildAtr;
                                    mychildAtr = me_child.Attributes;

                                    // For comodity
                                    bool predictionAtr, provinceNameAtr;
                                    predictionAtr = false;
                                    provinceNameAtr = false;
                                    int predictionLvl = -1;

                                    // If it has them
                                    foreach(XmlAttribute predAtr in mychildAtr)
                                    {
                                        myName = predAtr.Name;

                                        switch (myName)
                                        {
                                            case "full":
                                                predictionAtr = true;
                                                predictionLvl = int.Parse(predAtr.Value);
                                                break;

                                            case "province_name":
                                                provinceNameAtr = true;
                                                break;

                                            default:
                                                break;
                                        }
                                    }

                                    // Act accordingly
                                    if (provinceNameAtr)
                                    {
                                        newDialEntry.provinceName = true;
                                        // Province-name text is stored under key 0 with literal
                                        // "\n" turned into line breaks; a prediction level of 0 on
                                        // the same entry would clash and throw on Add.
                                        newDialEntry.conditionalFixedEntry.Add(0, me_child.InnerText.Replace(@"\n", "\n"));
                                    }
                                        

                                    if (predictionAtr)
                                    {
                                        newDialEntry.prediction = true;
                                        newDialEntry.predictionLevel = predictionLvl;
                                        newDialEntry.conditionalFixedEntry.Add(newDialEntry.predictionLevel, me_child.InnerText.Replace(@"\n", "\n"));
                                        // A prediction entry leaves the switch here, so it gets no
                                        // localized fixedEntry.
                                        break;
                                    }

                                    // The key is mission plus entry id, e.g. "M3_7"; province-name
                                    // entries fall through and get it as well.
                                    newDialEntry.fixedEntry = I2.Loc.LocalizationManager.GetTranslation(mission + "_" + currEntryID, true, 0, true, false, null, null);
                                    

                                    break;

                                case "opt":

                                    // If there is an option is multichoice, always
                                    newDialEntry.multiChoice = true;

                                    XmlAttributeCollection choiceChildAtr;
                                    choiceChildAtr = me_child.Attributes;

                                    // Attributes are read in document order, so id must come
                                    // before next, action and consequences or they are filed under
                                    // choice 0.
                                    int choiceID = 0;

                                    foreach (XmlAttribute choiceAtr in choiceChildAtr)
                                    {
                                        myName = choiceAtr.Name;

                                        switch (myName)
                                        {
                                            case "id":
                                                // The current opt id
                                                choiceID = int.Parse(choiceAtr.Value);
                                                currChoiceID = choiceAtr.Value;
                                                break;

                                            case "next":
                                                // When selected what is the next entry
                                                newDialEntry.nextForChoices.Add(choiceID,int.Parse(choiceAtr.Value));
                                                break;

                                            case "action":
                                                newDialEntry.AddActionType(choiceID, new KeyValuePair<string, string>(choiceAtr.Name,choiceAtr.Value));
                                                break;

                                            default:
                                                // Every unknown attribute is taken as a consequence
                                                // whose value must be an integer, or int.Parse
                                                // throws.
                                                newDialEntry.AddChoiceConsequence(choiceID, new KeyValuePair<string, int>(choiceAtr.Name, int.Parse(choiceAtr.Value)));
                                                break;
                                        }
                                    }

                                    // When having all the atributes, we insert the possible choices
                                    newDialEntry.possibleChoices.Add(new KeyValuePair<string, int>(I2.Loc.LocalizationManager.GetTranslation(mission + "_" + currEntryID + "," + currChoiceID, true, 0, true, false, null, null), choiceID));

                                    break;

                                default:
                                    break;
                            }                            
                        }

                        //Once we have all the atributes and content of the entry, we add it  
                        newDialogue.entries.Add(new KeyValuePair<int, DialogueEntry>(newDialEntry.ID, newDialEntry));
                    }

                    break;

                default:
                    break;
            }
        }

        

        return newDialogue;
    }


    // Debugging Functions
    public void DebugDialog(Dialogue dial)
    {
        Debug.Log("Speakers: ");

        // For each speaker
        foreach (KeyValuePair<int, string> speaker in dial.speakers)
        {
            Debug.Log(speaker.Value);
        }

        // For each entry
        foreach (KeyValuePair<int, DialogueEntry> entry in dial.entries)
        {
            Debug.Log(entry.Value.speaker + ": " + entry.Value.fixedEntry);

            foreach (KeyValuePair<string, int> choice in entry.Value.possibleChoices)
            {
                Debug.Log("  >> " + choice.Key);
            }
        }
    }

    #endregion


}

/*
 * Draws an officer's portrait by enabling one GameObject from each part list, picked by the
 * indices in the officer's portraitElements, and can also show the name, rank icon, faction logo
 * and four rows of stat stars. Init and Randomize first call CloseOfficer to switch off the parts
 * of the officer shown before, then store the new officer in o_1 and enable its parts. o_1 must
 * therefore keep pointing at what is on screen, or the next clear turns off the wrong parts. When
 * no officer has been shown yet, CloseOfficer instead switches off every part in every list. Hide
 * sets the name to a localized vacant label and empties the star rows.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OfficerPortraitManager : MonoBehaviour
{
    /// <summary>
    /// Part lists indexed by portraitElements: entries 0 to 4 pick a head, body, eyes, mouth and
    /// nose, and entries 5 to 9 pick an optional scar, hair, facial hair, hat and accessory, where
    /// -1 means none.
    /// </summary>
    public List<GameObject> heads;
    public List<GameObject> bodies;
    public List<GameObject> eyes;
    public List<GameObject> mouths;
    public List<GameObject> noses;
    public List<GameObject> scars;
    public List<GameObject> hair;
    public List<GameObject> facialHair;
    public List<GameObject> hats;
    public List<GameObject> accessories;
    
    /// <summary>
    /// Optional; Hide and Init skip the name when it is null.
    /// </summary>
    public TextMeshProUGUI nameText;
    
    /// <summary>
    /// Optional; when assigned, Start wires it to Next, which shows a freshly generated random
    /// officer.
    /// </summary>
    public Button nextTest;

    /// <summary>
    /// Both images are optional; InitOfficer and CloseOfficer skip them when null.
    /// </summary>
    public Image rank;
    public Image faction;
    /// <summary>
    /// Sprites placed on each star's Image by Stars: full for earned stars, empty for the rest up
    /// to the maximum.
    /// </summary>
    public Sprite starFull;
    public Sprite starEmpty;
    
    public bool boardVisual;

    public TextMeshProUGUI damage;
    /// <summary>
    /// Each star list needs at least five entries, because Stars indexes slots 0 to 4; an empty
    /// damageStars list turns all star drawing off.
    /// </summary>
    public List<GameObject> damageStars;
    public TextMeshProUGUI range;
    public List<GameObject> rangeStars;
    public TextMeshProUGUI fireRate;
    public List<GameObject> fireRateStars;
    public TextMeshProUGUI morale;
    public List<GameObject> moraleStars;
    
    
    /// <summary>
    /// The officer currently on screen; CloseOfficer reads its portraitElements to know which parts
    /// to switch off, so it is replaced only after clearing.
    /// </summary>
    private Officer o_1;

    private void Start()
    {
        if (nextTest != null)
        {
            nextTest.onClick.AddListener(() => { Next(); });
        }

        
    }

    private void Next()
    {
        // Clears only when an officer is shown; unlike Randomize, it skips the fallback that hides
        // every part when none is stored.
        if (o_1 != null)
        {
            CloseOfficer();
        }

        // Name and portrait are refreshed here, but the star rows keep whatever they showed
        // before.
        o_1 = OfficersManager._ofMan.GenerateRandomOfficer(0);
        InitName(o_1.name, o_1.familyName);
        InitOfficer(o_1.portraitElements);
    }

    public void Randomize()
    {
        CloseOfficer();

        o_1 = OfficersManager._ofMan.GenerateRandomOfficer(0);
        InitName(o_1.name, o_1.familyName);
        InitOfficer(o_1.portraitElements);
    }

    public void Hide()
    {
        if (nameText != null)
        {
            nameText.text = LocalizationManager.GetTranslation("Vacant");
        }
        
        gameObject.SetActive(false);
        
        // Each call passes an amount and max of 0, so every star in rows 0 to 3 is hidden and each
        // label reads +0%.
        Stars(0, 0, 0);
        Stars(1, 0, 0);
        Stars(2, 0, 0);
        Stars(3, 0, 0);
    }

    public void Init(Officer off)
    {
        // Clears the previous officer first; otherwise its parts would stay enabled beneath the
        // new ones.
        CloseOfficer();
        
        o_1 = off;
        
        InitOfficer(o_1.portraitElements);

        // Star rows are drawn only when this portrait has damage stars, and every row uses the
        // officer's single maxStars as its cap.
        if (damageStars.Count > 0)
        {
            Stars(0, o_1.damageStars, o_1.maxStars);
            Stars(1, o_1.rangeStars, o_1.maxStars);
            Stars(2, o_1.fireRateStars, o_1.maxStars);
            Stars(3, o_1.moralStars, o_1.maxStars);
        }

        if (nameText != null)
        {
            InitName(o_1.name, o_1.familyName);
        }


        
    }

    public void InitName(string name, string familyName)
    {
        // Both the name and the family name go through the localization lookup as terms and are
        // joined with one space.
        nameText.text = LocalizationManager.GetTranslation(name) + " " +
                        LocalizationManager.GetTranslation(familyName);
    }

    /// <summary>
    /// Only enables parts and never disables any, so the caller must clear the previous officer
    /// first. elems needs at least ten entries, and each index other than -1 must fall within its
    /// list.
    /// </summary>
    public void InitOfficer(List<int> elems)
    {

        heads[elems[0]].SetActive(true);
        bodies[elems[1]].SetActive(true);
        eyes[elems[2]].SetActive(true);
        mouths[elems[3]].SetActive(true);
        noses[elems[4]].SetActive(true);
        if (elems[5] != -1)
        {
            scars[elems[5]].SetActive(true);
        }

        if (elems[6] != -1)
        {
            hair[elems[6]].SetActive(true);
        }

        if (elems[7] != -1)
        {
            facialHair[elems[7]].SetActive(true);
        }

        if (elems[8] != -1)
        {
            hats[elems[8]].SetActive(true);
        }

        if (elems[9] != -1)
        {
            accessories[elems[9]].SetActive(true);
        }

        // Rank and faction are read from o_1, not from elems, so o_1 must already hold the officer
        // whose parts are passed in.
        if (rank != null)
        {
            rank.sprite = Ico._i.officersRank[o_1.rank].Value;
        }
        
        
        if (faction != null)
        {
            // An unmatched faction string changes nothing, so the logo stays as CloseOfficer left
            // it, hidden, when reached through Init or Randomize. The string "People" maps to the
            // FOLKS logo.
            switch (o_1.faction)
            {
                case "Crown":
                    faction.gameObject.SetActive(true);
                    faction.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.CROWN];
                    break;
                case "Army":
                    faction.gameObject.SetActive(true);
                    faction.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.ARMY];
                    break;
                case "Church":
                    faction.gameObject.SetActive(true);
                    faction.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.CHURCH];
                    break;
                case "People":
                    faction.gameObject.SetActive(true);
                    faction.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS];
                    break;
                case "Krovan":
                    faction.gameObject.SetActive(true);
                    faction.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.KROVAN];
                    break;
                case "None":
                    faction.gameObject.SetActive(false);
                    break;
            }
        }


    }

    /// <summary>
    /// With an officer stored, turns off only that officer's parts, mirroring InitOfficer; with
    /// none, turns off every entry in every part list so a new portrait starts blank. o_1 itself is
    /// left unchanged.
    /// </summary>
    public void CloseOfficer()
    {
        if (o_1 != null)
        {
            List<int> elements = o_1.portraitElements;
            
            heads[elements[0]].SetActive(false);
            bodies[elements[1]].SetActive(false);
            eyes[elements[2]].SetActive(false);
            mouths[elements[3]].SetActive(false);
            noses[elements[4]].SetActive(false);
            if (elements[5] != -1)
            {
                scars[elements[5]].SetActive(false);
            }

            if (elements[6] != -1)
            {
                hair[elements[6]].SetActive(false);
            }

            if (elements[7] != -1)
            {
                facialHair[elements[7]].SetActive(false);
            }

            if (elements[8] != -1)
            {
                hats[elements[8]].SetActive(false);
            }

            if (elements[9] != -1)
            {
                accessories[elements[9]].SetActive(false);
            }
        }
        else
        {
            foreach (GameObject h in heads)
            {
                h.SetActive(false);
            }
            foreach (GameObject b in bodies)
            {
                b.SetActive(false);
            }
            foreach (GameObject e in eyes)
            {
                e.SetActive(false);
            }
            foreach (GameObject m in mouths)
            {
                m.SetActive(false);
            }
            foreach (GameObject n in noses)
            {
                n.SetActive(false);
            }
            foreach (GameObject s in scars)
            {
                s.SetActive(false);
            }
            foreach (GameObject ha in hair)
            {
                ha.SetActive(false);
            }
            foreach (GameObject fh in facialHair)
            {
                fh.SetActive(false);
            }
            foreach (GameObject ht in hats)
            {
                ht.SetActive(false);
            }
            foreach (GameObject ac in accessories)
            {
                ac.SetActive(false);
            }
        }

        // The faction logo is hidden in both branches, while the rank image is left as it is.
        if (faction != null)
        {
            faction.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// cat picks the row: 0 damage, 1 range, 2 fire rate, 3 morale. Of five slots, an index below
    /// amount gets a full star, an index below max gets an empty star, and the rest are hidden;
    /// amount 2 with max 4 gives two full, two empty and one hidden. The label reads +amount%, or
    /// +0% when amount is zero or negative.
    /// </summary>
    public void Stars(int cat, int amount, int max)
    {
        // All four rows depend on damageStars alone, so the other star lists must be filled
        // whenever this one is.
        if (damageStars != null && damageStars.Count > 0)
        {
            switch (cat)
            {
                case 0:
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < amount)
                        {
                            damageStars[i].gameObject.SetActive(true);
                            damageStars[i].GetComponent<Image>().sprite = starFull;
                        }
                        else if (i < max)
                        {
                            damageStars[i].gameObject.SetActive(true);
                            damageStars[i].GetComponent<Image>().sprite = starEmpty;
                        }
                        else
                        {
                            damageStars[i].gameObject.SetActive(false);

                        }
                    }

                    if (amount > 0)
                    {
                        damage.text = "+" + amount + "%";

                    }
                    else
                    {
                        damage.text = "+0%";

                    }
                    break;

                // Cases 1 to 3 apply the same rule to their own star list and label.
                case 1:
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < amount)
                        {
                            rangeStars[i].gameObject.SetActive(true);
                            rangeStars[i].GetComponent<Image>().sprite = starFull;
                        }
                        else if (i < max)
                        {
                            rangeStars[i].gameObject.SetActive(true);
                            rangeStars[i].GetComponent<Image>().sprite = starEmpty;
                        }
                        else
                        {
                            rangeStars[i].gameObject.SetActive(false);

                        }

                    }

                    if (amount > 0)
                    {
                        range.text = "+" + amount + "%";


                    }
                    else
                    {
                        range.text = "+0%";
                    }
                    break;

                case 2:
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < amount)
                        {
                            fireRateStars[i].gameObject.SetActive(true);
                            fireRateStars[i].GetComponent<Image>().sprite = starFull;
                        }
                        else if (i < max)
                        {
                            fireRateStars[i].gameObject.SetActive(true);
                            fireRateStars[i].GetComponent<Image>().sprite = starEmpty;
                        }
                        else
                        {
                            fireRateStars[i].gameObject.SetActive(false);

                        }
                    }

                    if (amount > 0)
                    {
                        fireRate.text = "+" + amount + "%";
                    }
                    else
                    {
                        fireRate.text = "+0%";

                    }
                    break;

                case 3:
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < amount)
                        {
                            moraleStars[i].gameObject.SetActive(true);
                            moraleStars[i].GetComponent<Image>().sprite = starFull;
                        }
                        else if (i < max)
                        {
                            moraleStars[i].gameObject.SetActive(true);
                            moraleStars[i].GetComponent<Image>().sprite = starEmpty;
                        }
                        else
                        {
                            moraleStars[i].gameObject.SetActive(false);

                        }
                    }

                    if (amount > 0)
                    {
                        morale.text = "+" + amount + "%";
                    }
                    else
                    {
                        morale.text = "+0%";
                    }
                    break;
            }
        }
    }
}

/*
 * Drives hover and click on a province object whose own name is its ID. Hover highlights the
 * province in its Animator, passing the owner as an integer, and writes a one-line hint to the
 * scroll UI: a description of the province, or, in a marker mode from TacticalMouseManager.tmh,
 * whether an action can start from it. TacticalMapManager.tmm.asm gets valid or invalid marker
 * calls, and reinforcement hovers preview label changes that exit restores. A left click plays a
 * sound, selects the province and then opens the dispatch panel, sends reinforcements or opens a
 * province panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ProvinceInteractor : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

    /// <summary>
    /// Start replaces this with this object's own Animator component.
    /// </summary>
    public Animator onHoverAnimator;
    public bool parchment;
    /// <summary>
    /// Read from this object's name in Start; 0 until then.
    /// </summary>
    int provinceID;

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {

        onHoverAnimator.SetBool("hover", false);


        // On exit the scroll message is closed only for a province that is not the player's and
        // borders one of the player's.
        if(!ProvinceAccess.pa.BelongsToPlayer(provinceID) && ProvinceAccess.pa.ProvinceHasPlayerNeighbor(provinceID))
        {
            TacticalGUIManager.tgm.scrollUI.CloseMessage();
        }


        // Undoes the label preview that enter wrote for this source and for the reinforcements
        // target.
        if (TacticalMouseManager.tmh.reinforcementsMarkerOn)
        {
            if (GameDataManager._gm.IsPlayerProvince(provinceID))
            {
                TacticalGUIManager.tgm.mlm.RestoreLabel(provinceID);
                TacticalGUIManager.tgm.mlm.RestoreLabel(TacticalMapManager.tmm.asm.reinforcementsTargetProvince);
            }
        }




    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {

        // Without a marker mode the hint describes the province; a province that is neither the
        // player's nor next to one gets no message.
        if (TacticalMouseManager.tmh.reinforcementsMarkerOn == false && TacticalMouseManager.tmh.attackMarkerOn == false && TacticalMouseManager.tmh.scoutMarkerOn == false)
        {
          
            if(ProvinceAccess.pa.GetOwner(provinceID) == (int)Owners.Player)
            {
                TacticalGUIManager.tgm.scrollUI.OpenMessage("Pacified territory under your control (for now)");
            }
            else if (ProvinceAccess.pa.ProvinceHasPlayerNeighbor(provinceID))
            {

                // The owner is revealed only once scoutedStatus reaches 1; below that the province
                // shows as unexplored.
                if(GameDataManager._gm.GetProvince(provinceID).scoutedStatus >= 1)
                {
                    string repress = "";
                    // Owners.Rebels gets its own wording; any other non-player owner gets the
                    // second one.
                    if(ProvinceAccess.pa.GetOwner(provinceID) == (int)Owners.Rebels)
                        repress = "the rebels";
                    else 
                        repress = "the Krovans";

                    TacticalGUIManager.tgm.scrollUI.OpenMessage("Hostile territory controlled by " + repress);
                }
                else
                {
                    TacticalGUIManager.tgm.scrollUI.OpenMessage("Unexplored hostile territory");
                }
                
            }



            // Both branches highlight the same way, so every province lights up even in a marker
            // mode, not only the player's.
            onHoverAnimator.SetBool("hover",true);
            onHoverAnimator.SetInteger("owner", ProvinceAccess.pa.GetOwner(provinceID));
        }
        else
        {
           
            onHoverAnimator.SetBool("hover", true);
            onHoverAnimator.SetInteger("owner", ProvinceAccess.pa.GetOwner(provinceID));
        }

        // Only player provinces can be a source; asm previews the action from here before the mode
        // checks.
        if (GameDataManager._gm.IsPlayerProvince(provinceID))
        {
            TacticalMapManager.tmm.asm.HoverPossibleAttackProvince(provinceID);

            if (TacticalMouseManager.tmh.attackMarkerOn)
            {
                // A busy source (attacking, burning or troops out) shows the busy hint and returns
                // before ValidMarker, so the marker stays invalid.
                if (GameDataManager._gm.GetProvince(provinceID).attacking  || ProvinceAccess.pa.IsBurning(provinceID) 
                    || GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == true)
                {
                    TacticalMapManager.tmm.asm.InvalidMarker();
                    TacticalGUIManager.tgm.scrollUI.OpenMessage("Province troops already busy");
                    return;
                }
                else
                {
                    TacticalGUIManager.tgm.scrollUI.OpenMessage("Click to send troops from this province");
                }
               

                TacticalMapManager.tmm.asm.ValidMarker();
                TacticalMapManager.tmm.asm.ValidForResourcesMarker();
            } else if (TacticalMouseManager.tmh.scoutMarkerOn)
            {
                TacticalMapManager.tmm.asm.HoverPossibleAttackProvince(provinceID);

                // Scouts are busy only while scouting or burning; troops being out does not block
                // them.
                if (GameDataManager._gm.GetProvince(provinceID).scouting || ProvinceAccess.pa.IsBurning(provinceID))
                {
                    TacticalGUIManager.tgm.scrollUI.OpenMessage("Province scouts already busy");
                    TacticalMapManager.tmm.asm.InvalidMarker();
                    return;
                }
                else
                {
                    TacticalGUIManager.tgm.scrollUI.OpenMessage("Click to send scouts from this province");
                }

                TacticalMapManager.tmm.asm.ValidMarker();
                TacticalMapManager.tmm.asm.ValidForResourcesMarker();
            } else if (TacticalMouseManager.tmh.reinforcementsMarkerOn)
            {
                TacticalMapManager.tmm.asm.HoverPossibleAttackProvince(provinceID);

                // Reinforcements add two blocks to the attack ones: the province is itself the
                // target, or it already has reinforcements; all of them show the troops-busy hint.
                if (GameDataManager._gm.GetProvince(provinceID).attacking  || ProvinceAccess.pa.IsBurning(provinceID)
                    || GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == true
                    || TacticalMapManager.tmm.asm.reinforcementsTargetProvince == provinceID
                    || GameDataManager._gm.GetProvince(provinceID).hasReinforcements == true)
                {
                    TacticalGUIManager.tgm.scrollUI.OpenMessage("Province troops already busy");
                    TacticalMapManager.tmm.asm.InvalidMarker();
                    return;
                }

                TacticalMapManager.tmm.asm.ValidMarker();
                TacticalGUIManager.tgm.scrollUI.OpenMessage("Click to send reinforcements from this province");
                // The target is shown gaining half this province's attack and defense without
                // governor, and this province losing the same; attack 8 and defense 6 give +4/+3
                // there and -4/-3 here.
                TacticalGUIManager.tgm.mlm.ModifyLabel(TacticalMapManager.tmm.asm.reinforcementsTargetProvince,
                Mathf.CeilToInt(ProvinceAccess.pa.GetAttackWithoutGovernor(provinceID) /2),
                    Mathf.CeilToInt(ProvinceAccess.pa.GetDefenseWithoutGovernor(provinceID) /2));

                TacticalGUIManager.tgm.mlm.ModifyLabel(provinceID,
                     -Mathf.CeilToInt(ProvinceAccess.pa.GetAttackWithoutGovernor(provinceID) /2),
                        -Mathf.CeilToInt(ProvinceAccess.pa.GetDefenseWithoutGovernor(provinceID) /2));
            }



        }
        else
        {
          

            // In any marker mode an enemy province can't be a source, so the hint says so, all
            // attack arcs are hidden and the marker turns invalid.
            if (TacticalMouseManager.tmh.attackMarkerOn || TacticalMouseManager.tmh.scoutMarkerOn || TacticalMouseManager.tmh.reinforcementsMarkerOn)
            {
                TacticalGUIManager.tgm.scrollUI.OpenMessage("This province doesn't belong to you");
                AttackPathsManager.apm.HideAllArcs();
                TacticalMapManager.tmm.asm.InvalidMarker();
            }


            // The action warning panel closes whenever the pointer enters a province that is not
            // the player's.
            if (TacticalGUIManager.tgm.actionWarningUIOpen)
            {
                TacticalGUIManager.tgm.actionWarningUI.HidePanel();
            }
        }




    }



    public void OnPointerClick(PointerEventData eventData)
    {

        if (eventData.button == PointerEventData.InputButton.Left)
          {

            // The sound plays on every left click, before any ownership or mode check.
            AudioController.Play("GenericReport");
            // selectedProvince changes even when the click then does nothing.
            TacticalMapManager.tmm.selectedProvince = GameDataManager._gm.GetProvince(provinceID);

            if ((ProvinceAccess.pa.GetOwner(TacticalMapManager.tmm.selectedProvince.provinceID) == (int)Owners.Player) == true)
            {
                if (TacticalMouseManager.tmh.attackMarkerOn)
                {
                    // Checks the hover conditions again together with the validMarker flag that
                    // hover left, then opens the dispatch panel with asm's target, path length and
                    // attack/defense difference; true marks an attack, and false below marks a
                    // scout.
                    if (TacticalMapManager.tmm.asm.validMarker && !GameDataManager._gm.GetProvince(provinceID).attacking
                        && !ProvinceAccess.pa.IsBurning(provinceID) && GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == false)
                    {
                        TacticalGUIManager.tgm.dap.OpenPanel(provinceID, TacticalMapManager.tmm.asm.targetID,
                            TacticalMapManager.tmm.asm.lenght, TacticalMapManager.tmm.asm.diffAttDef, true);
                    }
                }
                else if (TacticalMouseManager.tmh.scoutMarkerOn)
                {
                    if (TacticalMapManager.tmm.asm.validMarker && !GameDataManager._gm.GetProvince(provinceID).scouting && !ProvinceAccess.pa.IsBurning(provinceID))
                    {
                        TacticalGUIManager.tgm.dap.OpenPanel(provinceID, TacticalMapManager.tmm.asm.targetID,
                            TacticalMapManager.tmm.asm.lenght, TacticalMapManager.tmm.asm.diffAttDef, false);
                    }
                }else if (TacticalMouseManager.tmh.reinforcementsMarkerOn)
                {
                   
                        // Sends from this province to the target chosen earlier and hides the
                        // player labels used for the preview.
                        if (TacticalMapManager.tmm.asm.validMarker && 
                            !GameDataManager._gm.GetProvince(provinceID).attacking && !ProvinceAccess.pa.IsBurning(provinceID)
                            && GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == false)
                        {
                           
                            TacticalMapManager.tmm.asm.SendReinforcements(TacticalMapManager.tmm.asm.reinforcementsTargetProvince, provinceID);
                            TacticalGUIManager.tgm.mlm.HidePlayerLabels();
                    }

                }else
                {
                    // Outside marker modes, a click on the player's own province opens its GUI
                    // panel.
                    TacticalGUIManager.tgm.provinceGUI.OpenPanel(provinceID);
                }
            }
            else if ((ProvinceAccess.pa.IsExposed(provinceID) == true || ProvinceAccess.pa.ProvinceHasPlayerNeighbor(provinceID) == true))
            {
               // An enemy panel opens only outside all marker modes, and only for an exposed or
               // neighbouring province that is unlocked in an active campaign, or available
               // otherwise.
               if((CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(provinceID) : CampaignManager.campaign.IsProvinceAvailable(provinceID))
                    && !TacticalMouseManager.tmh.reinforcementsMarkerOn && !TacticalMouseManager.tmh.scoutMarkerOn
                    && !TacticalMouseManager.tmh.attackMarkerOn)
                {
                    TacticalGUIManager.tgm.provincePanelUI.OpenPanel(provinceID);
                }

            }


        }

    }

    // Start is called before the first frame update
    void Start()
    {
         // The name must parse as an integer or int.Parse throws.
         provinceID = int.Parse(gameObject.name);
        onHoverAnimator = gameObject.GetComponent<Animator>();

    }


    // Update is called once per frame
    void Update()
    {
        
    }
}

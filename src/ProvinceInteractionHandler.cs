/*
 * Reacts to the pointer on a child object of a province, taking the province ID from the parent's
 * name. Hovering highlights the province and, for a player province, has
 * TacticalMapManager.tmm.asm preview an action from it, marking the marker valid or invalid by the
 * mode set in TacticalMouseManager.tmh. In reinforcements mode, enter rewrites the labels of this
 * province and the target as a preview, and exit restores them. A left click checks the same
 * conditions again, then opens the dispatch panel, sends reinforcements or opens a province panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ProvinceInteractionHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

    /// <summary>
    /// Start replaces this with the Animator on this same object, so a value set in the Inspector
    /// does not last.
    /// </summary>
    public Animator onHoverAnimator;
   
    /// <summary>
    /// Set in Start and read by every handler; until Start runs it holds 0.
    /// </summary>
    int provinceID;

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        GUIManager.GUIMain.ttp.HideTooltip();
        onHoverAnimator.SetBool("hover", false);

        // Enter changed the labels of both this province and the reinforcements target, but only
        // for player provinces, so only those get both labels put back.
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
        Debug.Log("ENTRO");

        // With no marker mode on, any province lights up on hover; in a marker mode only a player
        // province does.
        if (TacticalMouseManager.tmh.reinforcementsMarkerOn == false && TacticalMouseManager.tmh.attackMarkerOn == false && TacticalMouseManager.tmh.scoutMarkerOn == false)
        {
            this.onHoverAnimator.SetBool("hover", true);
        }
        else
        {
            if(ProvinceAccess.pa.BelongsToPlayer(provinceID) == true)
            {
                this.onHoverAnimator.SetBool("hover", true);
            }
        }

        if (GameDataManager._gm.IsPlayerProvince(provinceID))
        {
            TacticalMapManager.tmm.asm.HoverPossibleAttackProvince(provinceID);

            if (TacticalMouseManager.tmh.attackMarkerOn)
            {
                Debug.Log(ProvinceAccess.pa.GetName(provinceID) + " " + GameDataManager._gm.GetProvince(provinceID).hasTroopsOut.ToString());

                // A province that is attacking, burning or has troops out can't be an attack
                // source; the early return skips ValidMarker, so the marker stays invalid.
                if (GameDataManager._gm.GetProvince(provinceID).attacking || ProvinceAccess.pa.IsBurning(provinceID)
                     || GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == true)
                {
                    TacticalMapManager.tmm.asm.InvalidMarker();
                    return;
                }
               

                TacticalMapManager.tmm.asm.ValidMarker();
                TacticalMapManager.tmm.asm.ValidForResourcesMarker();
            } else if (TacticalMouseManager.tmh.scoutMarkerOn)
            {
                TacticalMapManager.tmm.asm.HoverPossibleAttackProvince(provinceID);
                

               // Scouting is blocked only by an ongoing scout or a fire; troops being out does not
               // matter here.
               if (GameDataManager._gm.GetProvince(provinceID).scouting || ProvinceAccess.pa.IsBurning(provinceID))
                {
                    TacticalMapManager.tmm.asm.InvalidMarker();
                    return;
                }


                TacticalMapManager.tmm.asm.ValidMarker();
                TacticalMapManager.tmm.asm.ValidForResourcesMarker();
            } else if (TacticalMouseManager.tmh.reinforcementsMarkerOn)
            {
                TacticalMapManager.tmm.asm.HoverPossibleAttackProvince(provinceID);



                // Besides the attack conditions, a province can't send reinforcements when it is
                // itself the target or already has reinforcements.
                if (GameDataManager._gm.GetProvince(provinceID).attacking  || ProvinceAccess.pa.IsBurning(provinceID) 
                    || GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == true || TacticalMapManager.tmm.asm.reinforcementsTargetProvince == provinceID
                    || GameDataManager._gm.GetProvince(provinceID).hasReinforcements == true)
                {
                    TacticalMapManager.tmm.asm.InvalidMarker();
                    return;
                }

                TacticalMapManager.tmm.asm.ValidMarker();
                // Previews the move: the target gains half the source's attack and defense without
                // governor, and the source loses the same; attack 8 and defense 6 show +4/+3 on
                // the target and -4/-3 here.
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
          

            // A province that is not the player's can't start any action, so in every marker mode
            // the marker is shown invalid.
            if (TacticalMouseManager.tmh.attackMarkerOn || TacticalMouseManager.tmh.scoutMarkerOn || TacticalMouseManager.tmh.reinforcementsMarkerOn)
            {
                TacticalMapManager.tmm.asm.InvalidMarker();
            }


            if (TacticalGUIManager.tgm.actionWarningUIOpen)
            {
                TacticalGUIManager.tgm.actionWarningUI.HidePanel();
            }
        }




    }



    public void OnPointerClick(PointerEventData eventData)
    {

        // Only the left button acts; selectedProvince is set on every left click, whoever owns the
        // province.
        if (eventData.button == PointerEventData.InputButton.Left)
          {
            TacticalMapManager.tmm.selectedProvince = GameDataManager._gm.GetProvince(provinceID);

            if ((ProvinceAccess.pa.GetOwner(TacticalMapManager.tmm.selectedProvince.provinceID) == (int)Owners.Player) == true)
            {
                if (TacticalMouseManager.tmh.attackMarkerOn)
                {
                    // The click checks the hover conditions again together with asm.validMarker,
                    // which hover set, before opening the dispatch panel.
                    if (TacticalMapManager.tmm.asm.validMarker && !GameDataManager._gm.GetProvince(provinceID).attacking
                        && !ProvinceAccess.pa.IsBurning(provinceID) && GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == false)
                    {
                        // Passes the target, path length and attack/defense difference that asm
                        // worked out on hover; the last argument is true for an attack and false
                        // for a scout.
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
                   
                        if (TacticalMapManager.tmm.asm.validMarker && 
                            !GameDataManager._gm.GetProvince(provinceID).attacking && !ProvinceAccess.pa.IsBurning(provinceID)
                            && GameDataManager._gm.GetProvince(provinceID).hasTroopsOut == false)
                        {
                           
                            // Sends from this province to the target chosen earlier and hides the
                            // player labels that held the preview.
                            TacticalMapManager.tmm.asm.SendReinforcements(TacticalMapManager.tmm.asm.reinforcementsTargetProvince, provinceID);
                            TacticalGUIManager.tgm.mlm.HidePlayerLabels();
                    }

                }else
                {
                    // Without a marker mode, a click on the player's own province opens its GUI
                    // panel.
                    TacticalGUIManager.tgm.provinceGUI.OpenPanel(provinceID);
                }
            }
            else if ((ProvinceAccess.pa.IsExposed(provinceID) == true || ProvinceAccess.pa.ProvinceHasPlayerNeighbor(provinceID) == true))
            {
                if (CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(provinceID) : CampaignManager.campaign.IsProvinceAvailable(provinceID))
                {
                    TacticalGUIManager.tgm.provincePanelUI.OpenPanel(provinceID);

                }

            }


        }

    }

    // Start is called before the first frame update
    void Start()
    {
         // The ID comes from the parent's name, which must parse as an integer.
         provinceID = int.Parse(gameObject.transform.parent.gameObject.name);
        onHoverAnimator = gameObject.GetComponent<Animator>();

    }


    // Update is called once per frame
    void Update()
    {
        
    }
}

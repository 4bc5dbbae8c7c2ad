/*
 * Keeps a small action panel next to a chosen province, with intelligence, scout, attack, close
 * and compass buttons plus an owner bubble. OpenPanel stores the province's world position, and
 * Update passes it to ProvinceMenuPosition every frame so the panel stays inside the GUI camera's
 * view. When the province is off screen, a compass points toward it. StartAttack and StartScouting
 * clear any pending marker, start a new one and close the panel. The attackChoiceOpen flag lets
 * ClosePanel cancel a choice that is still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProvinceInteractionPanelUI: MonoBehaviour
{
    public Button info;
    public Animator infoAnimator;
    public Button scout;
    public Animator scoutAnimator;
    public Button closePanelButton;
    public Image ownerBubble;

    public Button attack;
    public Animator attackAnimator;

	public TextMeshProUGUI provinceName;
	/// <summary>
	/// Set every frame by ProvinceMenuPosition. It is true when the province's unclamped viewport
	/// point lies outside the 0 to 1 range.
	/// </summary>
	public bool provinceOutOfScreen;
    public Image scoutedStatus;
    public Image settlementIcon;

    public RectTransform scoutStartMarker;
    public RectTransform attackStartMarker;
    public RectTransform compass;
    public Button compassButton;

    private float angleProvincePanel;
    public int provinceID;
    public Camera GUICamera;
    private Vector3 provincePosition;
    /// <summary>
    /// Read once in Start from the panel's RectTransform. Half of each value is the distance the
    /// panel center must keep from a view edge.
    /// </summary>
    public float width;
    public float height;

    public float centerX;
    public float centerY;
    /// <summary>
    /// Caches the size, registers trackers and click listeners, then deactivates the panel so it
    /// stays hidden until OpenPanel.
    /// </summary>
    void Start()
      {
          width = this.gameObject.GetComponent<RectTransform>().sizeDelta[0];
          height =  this.gameObject.GetComponent<RectTransform>().sizeDelta[1];
          centerX = this.gameObject.GetComponent<RectTransform>().anchoredPosition[0];
          centerY = this.gameObject.GetComponent<RectTransform>().anchoredPosition[1];


          MouserPointerHandler.mph.AddMouseTracker(info.gameObject, OnPointerEnter, OnPointerExit);
          MouserPointerHandler.mph.AddMouseTracker(attack.gameObject, OnPointerEnter, OnPointerExit);
          MouserPointerHandler.mph.AddMouseTracker(scout.gameObject, OnPointerEnter, OnPointerExit);
          MouserPointerHandler.mph.AddMouseTracker(scout.gameObject, OnPointerEnter, OnPointerExit);
          MouserPointerHandler.mph.AddMouseTracker(ownerBubble.gameObject, OnPointerEnter, OnPointerExit);
          MouserPointerHandler.mph.AddMouseTracker(closePanelButton.gameObject, OnPointerEnter, OnPointerExit);
          MouserPointerHandler.mph.AddMouseTracker(compassButton.gameObject, OnPointerEnter, OnPointerExit);

          compassButton.onClick.AddListener(delegate { CenterProvince(); });
          attack.onClick.AddListener(delegate { ClickOnAttack(); });
          scout.onClick.AddListener(delegate { StartScouting(); });
          info.onClick.AddListener(delegate { OpenInfoProvince(); });
          closePanelButton.onClick.AddListener(delegate { ClosePanel(); });

          this.gameObject.SetActive(false);
      }

        private void Update() {
          ProvinceMenuPosition();
      }


    /// <summary>
    /// Only one province panel stays open. If the shared flag says one is open, it is closed first,
    /// which also cancels any pending attack choice.
    /// </summary>
    public void OpenPanel(int province){
        if(TacticalGUIManager.tgm.provincePanelUIOpen)
            TacticalGUIManager.tgm.provincePanelUI.ClosePanel();

        provinceID = province;
        provincePosition = TacticalMapManager.tmm.provincesPosition[provinceID];

        provinceName.text = I2.Loc.LocalizationManager.GetTranslation("Province of #A").Replace("#A", I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(provinceID)));

        int ownerID;
        // The owner is shown as unknown until the settlement has been scouted.
        if(GameDataManager._gm.GetProvince(provinceID).scoutingResults.settlementScouted == false)
            ownerBubble.sprite = Ico._i.Faction(Faction.UNKOWN);
        else{
            ownerID = ProvinceAccess.pa.GetOwner(provinceID);
            ownerBubble.sprite = Ico._i.Faction(ownerID);
        }

        int scoutedStatus;
        scoutedStatus = GameDataManager._gm.GetProvince(provinceID).scoutingResults.scoutedStatus;


        if (ProvinceAccess.pa.ProvinceHasPlayerNeighbor(provinceID))
        {
            attack.gameObject.SetActive(true);

            // Attack and scout both need ProvinceHasPlayerNeighbor to be true. Scouting is offered
            // only while scoutedStatus is below 2.
            if (scoutedStatus < 2)
                scout.gameObject.SetActive(true);
            else
                scout.gameObject.SetActive(false);
        }
        else
        {
            attack.gameObject.SetActive(false);
            scout.gameObject.SetActive(false);
        }

        this.gameObject.SetActive(true);
        // Positions the panel right away instead of waiting for the next Update.
        ProvinceMenuPosition();
        TacticalGUIManager.tgm.provincePanelUIOpen = true;

        if(GameSettings.settings.IsProvincesUIVisible())
          TacticalGUIManager.tgm.labelsUI.Hide();
    }

    public void OpenInfoProvince()
    {
        // HasActionReady yields an id that GetAction resolves. The scout panel receives that
        // action only when the owner is not 1 and the action is a scouting one; otherwise it opens
        // with no action.
        AttackScoutAction asa = GameDataManager._gm.GetAction(TacticalMapManager.tmm.asm.HasActionReady(provinceID));
        if(ProvinceAccess.pa.GetOwner(provinceID) != 1 && asa!=null && asa.type == ScoutModel.ActionType.SCOUTING)
        {
            TacticalGUIManager.tgm.scoutUI.OpenPanel(provinceID, true, asa);
        }
        else
        {
            TacticalGUIManager.tgm.scoutUI.OpenPanel(provinceID, false, null);
        }
    }

    public void ClosePanel()
    {
        //This is a way to reach the same function as from a pointer exit event
        this.OnPointerExit(closePanelButton.gameObject);

        this.gameObject.SetActive(false);

        if(GameSettings.settings.IsProvincesUIVisible())
          TacticalGUIManager.tgm.labelsUI.Show();

        TacticalGUIManager.tgm.provincePanelUIOpen = false;

        // StartAttack and StartScouting clear this flag before they call ClosePanel. That way the
        // marker they just started is not cancelled here.
        if(attackChoiceOpen)
            CancelAttack();
    }

    /// <summary>
    /// True while an attack or scout choice may still be pending, so closing the panel cancels it.
    /// </summary>
    public bool attackChoiceOpen;

    public void ClickOnAttack()
    {
        AudioController.Play("UIClick");

        // Province 25 in an active campaign asks for confirmation first. FinalBattleDialog starts
        // the attack only if the player confirms.
        if(IsFinalBattle()){
            TacticalGUIManager.tgm.dialogBox.InitDialog("This battle is the final one. Winning it or losing it will determine the finale, with no turning back. You ready?", FinalBattleDialog );
        }
        else
            StartAttack();
    }

    public void StartAttack()
    {
        // Setting the flag and then calling CancelAttack ends any marker already on the map and
        // clears the flag again. As a result, the ClosePanel below does not cancel the marker
        // started here.
        attackChoiceOpen = true;
        CancelAttack();

        if(ProvinceAccess.pa.ProvinceHasPlayerNeighbor(provinceID)){
            TacticalMapManager.tmm.asm.StartAttackMarker(provinceID);
            TacticalGUIManager.tgm.mlm.ShowPlayerMilitaryLabels((int)AttackScoutColorDef.ATTACK);
        }

        ClosePanel();

        // ClosePanel has just shown the labels again, so they are hidden once more while the
        // marker is active.
        if(GameSettings.settings.IsProvincesUIVisible())
          TacticalGUIManager.tgm.labelsUI.Hide();
    }


    public void StartScouting(){

        attackChoiceOpen = true;
        CancelAttack();

        if(ProvinceAccess.pa.ProvinceHasPlayerNeighbor(provinceID)){
            TacticalMapManager.tmm.asm.StartScoutMarker(provinceID);
            TacticalGUIManager.tgm.mlm.ShowPlayerMilitaryLabels((int)AttackScoutColorDef.SCOUT);
        }


        ClosePanel();

        if(GameSettings.settings.IsProvincesUIVisible())
          TacticalGUIManager.tgm.labelsUI.Hide();
    }

    public void CancelAttack()
    {
        attackChoiceOpen = false;

        // Either kind of marker is ended the same way.
        if (TacticalMouseManager.tmh.attackMarkerOn)
            TacticalMapManager.tmm.asm.EndMarker();
        else if (TacticalMouseManager.tmh.scoutMarkerOn)
            TacticalMapManager.tmm.asm.EndMarker();

			TacticalGUIManager.tgm.mmttp.HideTooltip();
        TacticalGUIManager.tgm.mlm.HidePlayerLabels();
    }

    /// <summary>
    /// Projects the province to the screen with the main camera, then into the GUI camera's
    /// viewport. It then moves that point so a width by height panel centered on it stays in view.
    /// The right, left and top edges are pushed flush with the border, and the bottom edge keeps a
    /// margin. previousPosition keeps the unclamped point for the compass.
    /// </summary>
    void ProvinceMenuPosition(){
        Vector3 locationInScreen = Camera.main.WorldToScreenPoint(provincePosition);
        Vector3 xyBasedOnCamera = GUICamera.ScreenToViewportPoint(locationInScreen);
        Vector3 previousPosition = xyBasedOnCamera;

        Vector3 offset;
        Vector3 maxPoint = GUICamera.ViewportToWorldPoint(new Vector3(1,1,0));
        Vector3 minPoint = GUICamera.ViewportToWorldPoint(new Vector3(0,0,0));
        float posX;

        // Check borders for x axis
        posX =GUICamera.ViewportToWorldPoint(xyBasedOnCamera).x + width/2;
        // For example, if the right edge would sit 10 units past maxPoint.x, the center moves 10
        // units left so the edge lands on the border. The left and top checks work the same way.
        if (posX > maxPoint.x){
          offset = new Vector3(posX - maxPoint.x, 0,0);
          Vector3 targetPositionwithOffset = new Vector3(GUICamera.ViewportToWorldPoint(xyBasedOnCamera).x- offset.x , xyBasedOnCamera.y,0);
          xyBasedOnCamera.x = GUICamera.WorldToViewportPoint(targetPositionwithOffset).x;
        }

        posX =GUICamera.ViewportToWorldPoint(xyBasedOnCamera).x - width/2;
        if (posX < minPoint.x){
          offset = new Vector3(minPoint.x - posX, 0,0);
          Vector3 targetPositionwithOffset = new Vector3(GUICamera.ViewportToWorldPoint(xyBasedOnCamera).x + offset.x , xyBasedOnCamera.y,0);
          xyBasedOnCamera.x = GUICamera.WorldToViewportPoint(targetPositionwithOffset).x;
        }

        float posY;
        // Check borders for y axis
        posY= GUICamera.ViewportToWorldPoint(xyBasedOnCamera).y + height/2;
        if (posY > maxPoint.y){
          offset = new Vector3(0,posY - maxPoint.y,0);
          Vector3 targetPositionwithOffset = new Vector3(xyBasedOnCamera.x,GUICamera.ViewportToWorldPoint(xyBasedOnCamera).y- offset.y,0);
          xyBasedOnCamera.y = GUICamera.WorldToViewportPoint(targetPositionwithOffset).y;
        }
        posY = GUICamera.ViewportToWorldPoint(xyBasedOnCamera).y - height/2;


        // Between viewport x 0.31 and 0.71 the bottom margin is 105 instead of 60. The offset
        // (minPoint.y minus posY) plus the margin puts the lower edge exactly at minPoint.y plus
        // the margin. For example, with posY equal to minPoint.y plus 30 and a margin of 60, the
        // offset is -30 and the panel rises 30.
        if(xyBasedOnCamera.x >= .31 && xyBasedOnCamera.x <= .71)
        {
            if (posY < minPoint.y + 60f+45)
            {
                offset = new Vector3(0, minPoint.y - posY, 0);
                Vector3 targetPositionwithOffset = new Vector3(xyBasedOnCamera.x, GUICamera.ViewportToWorldPoint(xyBasedOnCamera).y + offset.y + 60f+45, 0);
                xyBasedOnCamera.y = GUICamera.WorldToViewportPoint(targetPositionwithOffset).y;
            }
        }
        else if (posY < minPoint.y + 60f)
        {
            offset = new Vector3(0, minPoint.y - posY, 0);
            Vector3 targetPositionwithOffset = new Vector3(xyBasedOnCamera.x, GUICamera.ViewportToWorldPoint(xyBasedOnCamera).y + offset.y + 60f, 0);
            xyBasedOnCamera.y = GUICamera.WorldToViewportPoint(targetPositionwithOffset).y;
        }

        this.transform.position = new Vector3(GUICamera.ViewportToWorldPoint(xyBasedOnCamera).x,GUICamera.ViewportToWorldPoint(xyBasedOnCamera).y,0);

        // When the province itself is off screen, the compass is shown. atan2 gives the angle in
        // degrees from +x, from the clamped panel point to the unclamped province point. 90 is
        // subtracted before rotating about z.
        if (previousPosition.x < 0 || previousPosition.x > 1 ||
            previousPosition.y < 0 || previousPosition.y > 1){
          provinceOutOfScreen = true;
          angleProvincePanel = Mathf.Atan2(previousPosition.y - xyBasedOnCamera.y,previousPosition.x - xyBasedOnCamera.x) * 180/Mathf.PI;
          compass.gameObject.SetActive(true);
          compass.transform.localRotation = Quaternion.AngleAxis(angleProvincePanel-90, new Vector3(0, 0, 1));
        }
        else{
          provinceOutOfScreen = false;
          compass.gameObject.SetActive(false);
        }

    }

    void CenterProvince(){

        CameraEffects._cameraEffects.CenterProvinceOnCamera(provincePosition);
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }


    public bool IsFinalBattle()
    {
        if(CampaignManager.campaign.IsCampaignActive() && provinceID == 25)
            return true;
        else
            return false;
    }

    public void FinalBattleDialog(bool confirm)
    {
        if(confirm)
            StartAttack();
    }


    /// <summary>
    /// Sets a tooltip by object name. The three action buttons also switch their animator's
    /// "mouseOver" on.
    /// </summary>
    void OnPointerEnter(GameObject hovered){
        switch (hovered.name){
            case "InfoButton":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Get province intelligence");
                infoAnimator.SetBool("mouseOver", true);
                break;
            case "ScoutButton":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Send the scouts!");
                scoutAnimator.SetBool("mouseOver", true);
                break;
            case "AttackButton":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Fight for province");
                attackAnimator.SetBool("mouseOver", true);
                break;
			      case "ClosePanel":
				        TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
				        break;
            case "OwnerBubble":
                string ownerA = "";

                if(GameDataManager._gm.GetProvince(provinceID).scoutingResults.settlementScouted == false)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Province owner unknown");
                else{
                    int ownerID = ProvinceAccess.pa.GetOwner(provinceID);
                    // Owner ids other than 0, 1 and 2 leave ownerA empty, so an empty tooltip is
                    // set.
                    switch(ownerID){
                        case 0:
                            ownerA = "Owner: Rebels";
                            break;

                        case 1:
                            ownerA = "Owner: Koth";
                            break;

                        case 2:
                            ownerA = "Owner: Krovan";
                            break;
                    }
                    TacticalGUIManager.tgm.mmttp.SetTooltip(ownerA);
                }
                break;
            case "Compass":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Center on province");
                break;
        }
    }

    void OnPointerExit(GameObject hovered){
				TacticalGUIManager.tgm.mmttp.HideTooltip();

        // The tooltip is already hidden for any object; this resets only the matching button's
        // hover animation. The argument must not be null here.
        switch (hovered.name){
            case "InfoButton":
                infoAnimator.SetBool("mouseOver", false);
                break;
            case "ScoutButton":
                scoutAnimator.SetBool("mouseOver", false);
                break;
            case "AttackButton":
                attackAnimator.SetBool("mouseOver", false);
                break;
        }
    }
}

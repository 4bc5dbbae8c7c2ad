/*
 * One row in a four-slot priority list, with up and down buttons. Init wires the buttons and hover
 * tracking. UpdatePosition stores the row's slot from 0 to 3 and hides whichever arrow would leave
 * that range. Up or Down passes the target slot and the current slot for this row's category to
 * ProvinceAccess.UpdatePriorityQueue, then has the owning PriorityQueuesUI redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PriorityQueueElement : MonoBehaviour
{
    public PriorityQueuesUI queue;

    public Button up, down;

    public int category;
    public int index;

    

    public void Init()
    {
        up.onClick.AddListener(() => Up());
        down.onClick.AddListener(() => Down());

        MouserPointerHandler.mph.AddMouseTracker(up.gameObject, (hovered) => OnPointerEnter(hovered), (hovered) => OnPointerExit(hovered));
        MouserPointerHandler.mph.AddMouseTracker(down.gameObject, (hovered) => OnPointerEnter(hovered), (hovered) => OnPointerExit(hovered));

        MouserPointerHandler.mph.AddMouseTracker(this.gameObject, (hovered) => OnPointerEnter(hovered), (hovered) => OnPointerExit(hovered)); //for cateogort
    }

    /// <summary>
    /// Slot 0 hides Up and slot 3 hides Down; any other value, even one outside 0 to 3, shows both.
    /// </summary>
    public void UpdatePosition(int newIndex)
    {


        if(newIndex == 0)
        {
            this.up.gameObject.SetActive(false);
            this.down.gameObject.SetActive(true);
        }
        else if(newIndex == 3)
        {
            this.up.gameObject.SetActive(true);
            this.down.gameObject.SetActive(false);

        }
        else
        {
            this.up.gameObject.SetActive(true);
            this.down.gameObject.SetActive(true);
        }


        this.index = newIndex;

    }

    /// <summary>
    /// The target slot is passed first and the current slot second. UpdatePanel runs even when
    /// nothing moved, so the panel is redrawn either way.
    /// </summary>
    public void Up()
    {


        if(index > 0)
        {
            ProvinceAccess.pa.UpdatePriorityQueue(queue.province, index - 1, index, category);
            AudioController.Play("UIClick");
        }

        queue.UpdatePanel();



    }

    public void Down()
    {
        // The upper bound 3 matches the last slot handled in UpdatePosition.
        if (index < 3)
        {
            ProvinceAccess.pa.UpdatePriorityQueue(queue.province, index + 1, index, category);
            AudioController.Play("UIClick");

        }


        queue.UpdatePanel();



    }


    public void OnPointerEnter(GameObject hovered)
    {

        // The tooltip is chosen by the hovered object's name, so the buttons must be named Up and
        // Down and the row itself after its category. Any other name leaves the tooltip as it was.
        switch (hovered.name)
        {

            case "Up":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Move up");
                break;

            case "Down":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Move down");
                break;

            case "Military":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Command Post, Guards Post, Barracks, Fortifications, Scouts Post");
                break;

            case "Generic":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Laboratory, Infrastructures, Temple");
                break;

            case "Food":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Farm, Pastures, Hunter's Lodge, Fisherman");
                break;

            case "Economy":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Logging Camp, Quarry, Iron Mine, Market, Tax Office");
                break;
        }
            

    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();

    }
}

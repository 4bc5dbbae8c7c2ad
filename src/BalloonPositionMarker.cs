/*
 * Shows a placement marker for a bombardier balloon that follows the mouse on every frame while
 * active, with two range rings sized from the balloon's ranges. ActivateMarker stores the balloon,
 * starts in the invalid state and scales the rings; ValidPosition colours the marker white or red
 * and shows or hides the rings; SendBalloon hands the chosen point to the balloon.
 */
using UnityEngine;

public class BalloonPositionMarker : MonoBehaviour
{
    //Reference to balloon
    public BombardierManager balloon;

    //Active
    public bool isActive;

    //Valid position
    public bool isValidPosition;

    //Repair refill balloon
    public bool isRepair;

    //Elements
    public Transform areaArrows;
    public Transform areaBombs;
    public Transform flagMarker;
    public Transform balloonMarker;

    //Renderers
    public SpriteRenderer balloonRenderer;
    public SpriteRenderer flagRenderer;

    public Transform repairRefillBalloon;

    public void ActivateMarker(BombardierManager balloon)
    {
        this.balloon = balloon;
        gameObject.SetActive(true);
        isActive = true;
        // Starts invalid, so the rings stay hidden and the sprites red until ValidPosition(true)
        // is called.
        ValidPosition(false);

        //Change the size of area
        areaArrows.localScale = new Vector3(
            balloon.ownerTower.baseRangeAreaSpriteRadius * balloon.shootingRange * (1 + balloon.ownerTower.rangeModifier),
            balloon.ownerTower.baseRangeAreaSpriteRadius * balloon.shootingRange * (1 + balloon.ownerTower.rangeModifier), 1);
        // Both rings use the same formula with their own range: a base radius of 1, a range of 3
        // and a modifier of 0.2 give a scale of 3.6 on x and y.
        areaBombs.localScale = new Vector3(
            balloon.ownerTower.baseRangeAreaSpriteRadius * balloon.bombingRange * (1 + balloon.ownerTower.rangeModifier),
            balloon.ownerTower.baseRangeAreaSpriteRadius * balloon.bombingRange * (1 + balloon.ownerTower.rangeModifier), 1);

        PositionBalloon();
    }

    public void DeactivateMarker()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (isActive)
            PositionBalloon();
    }

    public void SetBalloonMarker(bool val)
    {
        // Exactly one of the balloon and repair/refill sprites is shown; isRepair decides which
        // one PositionBalloon moves.
        if (val)
        {
            balloonMarker.gameObject.SetActive(true);
            repairRefillBalloon.gameObject.SetActive(false);
            isRepair = false;
        }
        else
        {
            balloonMarker.gameObject.SetActive(false);
            repairRefillBalloon.gameObject.SetActive(true);
            isRepair = true;
        }
    }

    //Positioning the marker
    public void PositionBalloon()
    {
        // Only the mouse's world x and y are kept; z is forced to 0.
        transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 0);

        // The visible sprite's local z is the marker's world y minus 390, so y 500 gives z 110 and
        // depth follows height on screen.
        if (!isRepair)
            balloonMarker.localPosition = new Vector3(balloonMarker.localPosition.x, balloonMarker.localPosition.y, transform.position.y - 390f);
        else
            repairRefillBalloon.localPosition = new Vector3(repairRefillBalloon.localPosition.x, repairRefillBalloon.localPosition.y, transform.position.y - 390f);
    }

    //Sending balloon
    public void SendBalloon(Vector3 targetPosition)
    {
        balloon.backToTower = false;
        balloon.InitMovingToPosition(targetPosition);
    }

    public void ValidPosition(bool value)
    {
        if (value)
        {
            balloonRenderer.material.color = Color.white;
            flagRenderer.material.color = Color.white;
            isValidPosition = true;
            areaArrows.gameObject.SetActive(true);
            areaBombs.gameObject.SetActive(true);
        }
        else
        {
            balloonRenderer.material.color = Color.red;
            flagRenderer.material.color = Color.red;
            isValidPosition = false;
            areaArrows.gameObject.SetActive(false);
            areaBombs.gameObject.SetActive(false);
        }
    }
}

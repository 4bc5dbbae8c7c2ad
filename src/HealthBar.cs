/*
 * Draws a health bar by scaling an interior sprite's width to the health ratio and colouring it
 * green, yellow or red. fullBarScale is the width at full health; it is taken at init from the
 * interior's x scale or given explicitly. Whether the bar shows depends on whether it belongs to a
 * building and on the matching always-display setting. When that setting is off, UpdateBar shows
 * the bar only below full health. Non-building bars also reset their depth from the unit sprite
 * every frame.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public BarType type;
    public SpriteRenderer interiorRender;
    public Transform interior;
    public Transform wholeTransform;
    public Transform unitSpriteTransform;

    public float fullBarScale;

    private bool visible;
    
    /// <summary>
    /// Used for Towers and HQ Bars.
    /// </summary>
    public void Init()
    {
        // The interior must be at full width when Init is called, because that width becomes the
        // full-health scale.
        fullBarScale = interior.localScale.x;
        Visible();
        UpdateBar(1f);
    }

    public void InitPlayerUnit(float size)
    {
        fullBarScale = size;
        Visible();
        UpdateBar(1f);
    }

    /// <summary>
    /// Used for Player and Enemy Units.
    /// </summary>
    public void Init(float depth)
    {
        fullBarScale = interior.localScale.x;
        // The bar is placed 6 below the given depth on z. For non-building bars, Update then
        // resets z from the unit sprite each frame.
        wholeTransform.localPosition = new Vector3(wholeTransform.localPosition.x, wholeTransform.localPosition.y, depth - 6f);
        Visible();
        UpdateBar(1f);
    }

    private void Update()
    {
        // z is kept 3 below the unit sprite's local z, so a sprite at z 10 puts the bar at 7.
        if (type != BarType.BUILDING && wholeTransform != null) wholeTransform.localPosition = new Vector3(wholeTransform.localPosition.x, wholeTransform.localPosition.y, unitSpriteTransform.localPosition.z - 3f);
    }

    public void Visible()
    {
        if (type != BarType.BUILDING)
        {
            if (GameSettings.settings.AlwaysDisplayUnitsBars())
            {
                gameObject.SetActive(true);
                visible = true;
            }
            else
            {
                gameObject.SetActive(false);
                visible = false;
            }
        }
        else
        {
            if (GameSettings.settings.AlwaysDisplayTowersBars())
            {
                gameObject.SetActive(true);
                visible = true;
            }
            else
            {
                gameObject.SetActive(false);
                visible = false;
            }
        }
    }

    public void SetVisible(bool val)
    {
        if (val)
        {
            gameObject.SetActive(true);
            visible = true;
        }
        else
        {
            gameObject.SetActive(false);
            visible = false;
        }
    }

    public void Colorize(int color)
    {
        if (interiorRender != null)
        {
            // Codes 0, 1 and 2 give green, yellow and red; any other value leaves the colour
            // unchanged.
            switch (color)
            {
                case 0:
                    interiorRender.color = new Color(0f, 0.65f, 0.16f, 1f);
                    break;
                case 1:
                    interiorRender.color = new Color(0.98f, 0.89f, 0f, 1f);
                    break;
                case 2:
                    interiorRender.color = new Color(0.87f, 0f, 0f, 1f);
                    break;
            }
        }
    }

    public void UpdateBar(float ratio)
    {
        if (type != BarType.BUILDING)
        {
            if (GameSettings.settings.AlwaysDisplayUnitsBars())
            {
                if (!visible)
                {
                    visible = true;
                    gameObject.SetActive(true);
                }
            }
            else
            {
                // When bars are not always shown, a damaged unit shows its bar; at full health the
                // flag drops and the object is hidden.
                if (ratio < 1f)
                {
                    if (!visible)
                    {
                        visible = true;
                        gameObject.SetActive(true);
                    }
                }
                else
                { 
                    visible = false;
                    gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (GameSettings.settings.AlwaysDisplayTowersBars())
            {
                if (!visible)
                {
                    visible = true;
                    gameObject.SetActive(true);
                }
            }
            else
            {
                if (ratio < 1f)
                {
                    if (!visible)
                    {
                        visible = true;
                        gameObject.SetActive(true);
                    }
                }
                else
                { 
                    // For buildings this branch only clears the flag, so the scale and colour
                    // steps below are skipped and the object keeps its current active state.
                    visible = false;
                }
            }
        }

        if (visible)
        {
            // Width is fullBarScale × ratio, with negative ratios clamped to 0. For example,
            // fullBarScale 2 and ratio 0.6 give width 1.2, and because 0.6 is above 0.5 but not
            // above 0.75 the bar turns yellow.
            if (ratio >= 0f)
            {
                if (interior != null) interior.localScale = new Vector3((float)(fullBarScale * ratio), interior.localScale.y, interior.localScale.z);
            }
            else
            {
                if (interior != null) interior.localScale = new Vector3(0f, interior.localScale.y, interior.localScale.z);
            }

            if (ratio > 0.75f)
            {
                Colorize(0);
            }
            else if (ratio > 0.5f)
            {
                Colorize(1);
            }
            else
            {
                Colorize(2);
            }
        }
    }
}

/*
 * Each frame mirrors castle health from the MapManager found in Start: the image fills by current
 * over maximum health, its colour blends toward red, and the sibling Text shows health/max, or
 * ThorMode instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class CastleHealthBar : MonoBehaviour {

    private MapManager mainMapController;
    private Image healthImage;
    private Text healthVal;
    private Color starting;
    private Color final;

	void Start () {
        mainMapController = GameObject.Find("MapManager").GetComponent<MapManager>();
        healthImage = GetComponent<Image>();
        healthVal = transform.parent.GetComponentInChildren<Text>();
        starting = healthImage.color;
        final = new Color(165, 0, 0, 219);
    }
	
	void Update () {
        int health = mainMapController.currentCastleHealth;
        int maxHealth = mainMapController.castleHealth;
        // Casting both operands avoids integer division, which would give 0 for any health below
        // the maximum.
        float healthPercentage = (float) health / (float) maxHealth;
        healthImage.fillAmount = healthPercentage;
        healthImage.color = Color.Lerp(starting, final, (1 - healthPercentage) / 100);

        if(mainMapController.ThorMode) {
            healthVal.text = "ThorMode";
            return;
        }

        healthVal.text = health.ToString() + "/" + maxHealth.ToString();
    }
}

/*
 * Fills one row of an enemy tooltip: Active shows the sprite stored under the enemy name and a
 * count such as "x3", and Deactivate hides the row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TooltipElement : MonoBehaviour
{
    public Image enemyImage;
    public TextMeshProUGUI enemyNumbers;

    public void Active(string name, int number)
    {
        enemyImage.sprite = EnemiesManager._enemiesManager.enemiesSprites[name];
        enemyNumbers.text = "x" + number;
        gameObject.SetActive(true);
    }
    
    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}

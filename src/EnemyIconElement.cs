using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Icon element for the TD window, holding image, amount text, button and animator.
/// </summary>
public class EnemyIconElement : MonoBehaviour
{

    public Image enemyImage;
    public Text enemyAmount;
    public Button iconButton;
    public Animator iconAnimator;
    /*
     * init the icon displayed on the TD window
     */
    public void InitElement(string enemy, int amount)
    {
    }

}

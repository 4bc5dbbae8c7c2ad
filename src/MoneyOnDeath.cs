/*
 * Shows a floating money amount at a position, in red for negative values and in white with a plus
 * sign otherwise, and rises for 0.6 seconds before hiding itself.
 */
using TMPro;
using UnityEngine;

public class MoneyOnDeath : MonoBehaviour
{
    public TextMeshPro valueField;

    private bool isActive;
    private Color originalColor;

    public void InitMoneyOnDeath(Vector3 position, int value)
    {
        transform.position = position;

        if (value < 0)
        {
            valueField.color = Color.red;
            valueField.text = "" + value;
        }
        else
        {
            valueField.color = Color.white;
            valueField.text = "+" + value;
        }

        gameObject.SetActive(true);
        isActive = true;
        Invoke("Deactivate", 0.6f);
    }

    private void FixedUpdate()
    {
        if (isActive)
        {
            // Rises at 30 units per second, so it travels about 18 units before Deactivate runs.
            transform.position += Vector3.up * 30f * Time.deltaTime;
        }
    }
    private void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
    }
}

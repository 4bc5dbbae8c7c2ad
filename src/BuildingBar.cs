/*
 * Shows build progress as a stack of child sprites: Awake hides every slice, and each UpdateBar
 * call reveals the next one until the bar destroys itself.
 */
using UnityEngine;

public class BuildingBar : MonoBehaviour
{
    public Transform[] slices;
    public int currentSlice = 1;

    private void Awake()
    {
        slices = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in slices)
        {
            if (t.gameObject.name != "BuildingBar")
            {
                t.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.35f);
                t.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }

    public void UpdateBar()
    {
        if (slices[currentSlice].gameObject.name != "BuildingBar")
            slices[currentSlice].GetComponent<SpriteRenderer>().enabled = true;
        currentSlice++;
        // With five entries, the fourth call raises currentSlice to 5, equal to Length, so the bar
        // is destroyed half a second later.
        if(currentSlice == slices.Length)
        {
            Destroy(gameObject, 0.5f);
        }
    }


}

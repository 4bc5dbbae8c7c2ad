/*
 * Pops up icons for the first entries of the saved research queue, loaded from Resources/Research
 * by entry name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResearchQueuePreview : MonoBehaviour
{
	public GameObject panel;
    public List<Image> techsInQueue;

    public void Start() {
		panel.SetActive(false);
	}

	public void ShowPanel() {
		int num = GameDataManager._gm.data.researchQueue.Count;
		// techsInQueue needs at least five images; queue entries past the fifth are not shown.
		for (int i = 0; i < 5; i++)
		{
			if (i < num)
			{
				techsInQueue[i].gameObject.SetActive(true);
				techsInQueue[i].sprite = Resources.Load<Sprite>("Research/" + GameDataManager._gm.data.researchQueue.ToArray()[i]);
			}
			else
			{
				techsInQueue[i].gameObject.SetActive(false);
			}
		}
		panel.SetActive(true);
		AudioController.Play("GenericReport");
    }

    public void HidePanel() {
		panel.SetActive(false);
	}

}

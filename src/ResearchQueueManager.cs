/*
 * Keeps one persistent queue manager that hands technologies to TechnologyManager. A technology
 * starts researching at once when nothing is in progress and the queue is empty. Otherwise it
 * joins GameDataManager's stored researchQueue. Either way, its tech tree element gets a halo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ResearchQueueManager : MonoBehaviour
{
    public static ResearchQueueManager _rqm;

    void Awake()
    {

        if (_rqm == null)
        {

            DontDestroyOnLoad(gameObject);
            _rqm = this;

        }
        else if (_rqm != this)
        {

            Destroy(gameObject);

        }

    }

    public void AddResearchToQueue(string ID)
    {
        // Queuing also happens while the queue is non-empty, which preserves order. An ID already
        // in the queue is ignored.
        if (TechnologyManager.techCtrl.CurrentResearch() != "" || GameDataManager._gm.data.researchQueue.Count > 0)
        {
            if (!GameDataManager._gm.data.researchQueue.Contains(ID))
            {
                TechTreeUIManager._ttUI.techElements[ID].UpdateHalo(true);
                GameDataManager._gm.data.researchQueue.Enqueue(ID);
            }
        }
        else
        {
            TechnologyManager.techCtrl.AddTechToResearch(ID);
            TechTreeUIManager._ttUI.techElements[ID].UpdateHalo(true);


        }

    }

    public void DequeueAsset(int position)
    {
        if (GameDataManager._gm.data.researchQueue.Count > 0)
        {
            RemoveAt(GameDataManager._gm.data.researchQueue, position);
        }
    }

    /// <summary>
    /// Queue has no removal by index, so it is copied to a list, cleared and refilled without
    /// itemIndex. An index outside 0 to Count - 1 leaves the contents unchanged.
    /// </summary>
    public void RemoveAt(System.Collections.Generic.Queue<string> queue, int itemIndex)
    {
        var list = queue.ToList();
        queue.Clear();
        for (var i = 0; i < list.Count; i++)
        {
            if (i != itemIndex)
            {
                queue.Enqueue(list[i]);
            }
        }
    }

}

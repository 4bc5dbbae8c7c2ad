/*
 * Keeps one manager for the province sprites and does its work from EventManager events.
 * RegisterToManager, Init and InitDependencies each add a one-time listener, so they must be
 * called before AwakenCompletedEvent, InitCompletedEvent and InitDependenciesEvent fire. On init
 * each province element's graphics handler is set up, and on dependencies the 2D and 3D province
 * animators get their owner and base state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProvinceSpritesManager : MonoBehaviour
{
    public static ProvinceSpritesManager _manager;

    public List<GameObject> provinceElements;
    public List<Animator> provincesSpritesAnimators;
    public List<Animator> provincesSpritesAnimators3D;

    #region ProvinceRoutines
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);

    }

    /// <summary>
    /// The first instance to get the event becomes _manager; any other instance destroys its own
    /// GameObject.
    /// </summary>
    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }

    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);

    }

    public void InitCall(InitCompletedEvent e)
    {
        foreach(GameObject gO in provinceElements)
        {
            // Each element needs a ProvinceGraphicsHandler component.
            gO.GetComponent<ProvinceGraphicsHandler>().Init();
        }


    }


    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);

    }

    void InitDependencies(InitDependenciesEvent e)
    {
        RefreshProvinces();
    }


    /// <summary>
    /// The list index is used as the province ID, so the animators must be ordered by ID.
    /// </summary>
    public void RefreshProvinces()
    {


        for (int i = 0; i < provincesSpritesAnimators.Count; i++)
        {
            Animator provinceAnimator = provincesSpritesAnimators[i];

            provinceAnimator.SetInteger("owner", ProvinceAccess.pa.GetOwner(i));

            // A province that is neither the player's nor next to one, or that fails the campaign
            // check, keeps only its owner value and gets no base-state trigger.
            if (!(ProvinceAccess.pa.BelongsToPlayer(i)))
            {
                if (!(ProvinceAccess.pa.ProvinceHasPlayerNeighbor(i))) continue;
                if (!(CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(i) : CampaignManager.campaign.IsProvinceAvailable(i))) continue;
            }

            // parchment is never set false here; it is set true unless seeProvinceBorders is 2,
            // and always for player provinces.
            if((PlayerConfigManager.config.seeProvinceBorders != 2) || ProvinceAccess.pa.BelongsToPlayer(i))
                provinceAnimator.SetBool("parchment", true);
            provinceAnimator.SetTrigger("baseState");
            
        }

        for (int i = 0; i < provincesSpritesAnimators3D.Count; i++)
        {
            Animator provinceAnimator = provincesSpritesAnimators3D[i];

            provinceAnimator.SetInteger("owner", ProvinceAccess.pa.GetOwner(i));
            if (!(ProvinceAccess.pa.BelongsToPlayer(i)))
            {
                if (!(ProvinceAccess.pa.ProvinceHasPlayerNeighbor(i))) continue;
                if (!(CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(i) : CampaignManager.campaign.IsProvinceAvailable(i))) continue;
            }
            // The 3D animators get parchment false and the baseState3D trigger for the same
            // provinces.
            provinceAnimator.SetBool("parchment", false);
            provinceAnimator.SetTrigger("baseState3D");

        }


    }
    #endregion ProvinceRoutines
}

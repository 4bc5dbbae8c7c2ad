using UnityEngine;
using UnityEngine.UI;

//This class is a container of a wathever infos needed 
// by a battle, such as map and towers

public class BattleInfoManager : MonoBehaviour
{
    //values used to initialize tower bonuses
    public bool hasHQ = true;
    public int maxHQTier = 2;

    /// <summary>
    /// Single instance shared by every caller; it is set by the first object to handle the awaken
    /// event.
    /// </summary>
    public static BattleInfoManager _manager;

	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}
	
	public void Init()
	{
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);	
	}
	
	private void AwakeCall(AwakenCompletedEvent e)
	{
		// The first object to respond keeps the slot, and any later duplicate destroys its own
		// GameObject.
		if (_manager == null)
		{
			_manager = this;

		}
		else if (_manager != this)
		{
			Destroy(gameObject);
		}
	}
	
	private void InitCall(InitCompletedEvent e)
	{
        InitNewMap();
	}

    /// <summary>
    /// Overwrites both headquarters values together, replacing the inspector defaults.
    /// </summary>
    public void SetHQData(bool hasHQ, int maxTier)
    {
        this.hasHQ = hasHQ;
        maxHQTier = maxTier;
    }

    public void InitNewMap()
    {
    }
}

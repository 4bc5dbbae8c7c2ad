/*
 * Holds main-map state in one shared instance. RegisterToManager and Init each subscribe once to a
 * manager event: on awaken completion the first instance becomes _dataStorage and any other
 * destroys itself, and on init completion the news, actions and event collections are created
 * empty, so they stay null until then. StoreCameraData copies the main camera's position and
 * orthographic size.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMapData : MonoBehaviour
{
	public static MainMapData _dataStorage;

	public Vector3 cameraPosition;

	public float orthographicSize;

	public bool allActionsSolved = true;

	public List<EspionageNews> espionageNews;

	public Dictionary<int, KeyValuePair<int, int>> detectedIncomingEvents;

	public Dictionary<int, KeyValuePair<int, string>> eventsPrevention;

	public List<AttackScoutAction> attackScoutActions;

	public List<AttackScoutAction> readyActions;

	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	private void AwakeCall(AwakenCompletedEvent e)
	{
		if (_dataStorage == null)
		{
			_dataStorage = this;
		}
		else if (_dataStorage != this)
		{
			// A second instance destroys its whole GameObject, not just this component, so the
			// stored instance stays the only one.
			Object.Destroy(base.gameObject);
		}
	}

	public void Init()
	{
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	private void InitCall(InitCompletedEvent e)
	{
		// Each run replaces the collections, dropping anything stored before.
		espionageNews = new List<EspionageNews>();
		attackScoutActions = new List<AttackScoutAction>();
		readyActions = new List<AttackScoutAction>();
		detectedIncomingEvents = new Dictionary<int, KeyValuePair<int, int>>();
		eventsPrevention = new Dictionary<int, KeyValuePair<int, string>>();
	}

	public void StoreCameraData()
	{
		cameraPosition = CameraEffects._cameraEffects.mainCamera.transform.position;
		orthographicSize = CameraEffects._cameraEffects.mainCamera.orthographicSize;
	}

	private void Update()
	{
	}
}

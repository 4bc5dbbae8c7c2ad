/*
 * Places an effect 4 units lower on z than the given position and, once activated, shows it and
 * hides it again after its duration.
 */
using UnityEngine;

public class VFX : MonoBehaviour
{
	public bool isActive;
	private float duration = 5;
	private float size;
	
	public void SetVFX(Vector3 position)
	{
		duration = 5;
		transform.position = position - (new Vector3(0, 0, 4));
	}

	public void SetVFX(Vector3 position, float size)
	{
		duration = 5;
		transform.position = position - (new Vector3(0, 0, 4));
	}

	public void SetVFX(Vector3 position, float size, float duration)
	{
		this.duration = duration;
		transform.position = position - (new Vector3(0, 0, 4));
	}

	
	public void Activate()
	{
		isActive = true;
		gameObject.SetActive(true);
		// Deactivate runs after duration seconds; the one- and two-argument SetVFX overloads reset
		// the duration to 5.
		Invoke("Deactivate", duration);
	}
	
	public void Deactivate()
	{
		isActive = true;
		gameObject.SetActive(false);
		isActive = false;
	}
		
}

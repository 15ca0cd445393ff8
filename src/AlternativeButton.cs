/*
 * While the button is held, each frame narrows the main camera's field of view toward 20 and
 * raises the fog end distance toward 60, at 100 units per second. After release, both values move
 * back toward 60 and 50. normalStatus is set again only when both have arrived, which stops the
 * restore step from running.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlternativeButton : Button 
{
	/// <summary>
	/// False while the camera or fog is away from its rest values, so backToNormal keeps running on
	/// later frames.
	/// </summary>
	private bool normalStatus = true;
	private float normalFOV = 60f;
	private float normalFog = 50f;
	private int multiplier = 100;

	// Update is called once per frame
	void Update () 
	{
		if (IsPressed ())
		{
			pressedAction ();
		}
		else if (!normalStatus && !IsPressed ())
		{
			backToNormal ();
		}
	}

	private void pressedAction()
	{
		normalStatus = false;
		Camera.main.fieldOfView -= Time.deltaTime * multiplier;
		if (Camera.main.fieldOfView <= 20)
		{
			Camera.main.fieldOfView = 20;
		}
		RenderSettings.fogEndDistance += Time.deltaTime * multiplier;
		if (RenderSettings.fogEndDistance >= 60)
		{
			RenderSettings.fogEndDistance = 60;
		}
	}

	private void backToNormal()
	{
		Camera.main.fieldOfView += Time.deltaTime * multiplier;
		RenderSettings.fogEndDistance -= Time.deltaTime * multiplier;
		// Example: with a 0.02 s frame, each value moves 2 per frame. Each value is clamped
		// separately, so the one still far from rest keeps moving until both match.
		if (Camera.main.fieldOfView >= normalFOV || RenderSettings.fogEndDistance <= normalFog)
		{
			if (Camera.main.fieldOfView >= normalFOV)
			{
				Camera.main.fieldOfView = normalFOV;
			}
			if (RenderSettings.fogEndDistance <= normalFog)
			{
				RenderSettings.fogEndDistance = normalFog;
			}
			if (Camera.main.fieldOfView == normalFOV && RenderSettings.fogEndDistance == normalFog)
			{
				normalStatus = true;
			}
		}
	}
}

/*
 * Sets the main camera's orthographic size from the aspect ratio: 5.4 for 1.3 up to 1.6, 4 for 1.6
 * up to 1.8, and 3.6 from 1.8 up. Example: 1920x1080 is 1.78, giving 4.
 */
using UnityEngine;

public class CameraFOVCorrect : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		if ((float)Screen.width / Screen.height >= 1.6f && (float)Screen.width / Screen.height < 1.8f)
		{
			Camera.main.orthographicSize = 4f;
		}

		if ((float)Screen.width / Screen.height >= 1.3f && (float)Screen.width / Screen.height < 1.6f)
		{
			Camera.main.orthographicSize = 5.4f;
		}

		if ((float)Screen.width / Screen.height >= 1.8f)
		{
			Camera.main.orthographicSize = 3.6f;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}

/*
 * Spawns a short-lived effect at each new touch: every touch that begins this frame is converted
 * to world space, instanced under this object at one-tenth scale, destroyed after one second, and
 * plays the mine click sound.
 */
using UnityEngine;

public class clickFXSpawn : MonoBehaviour {

    public GameObject fxPrefab;
    public Transform parent;

    private GameObject tempGO;

    private Vector3 clickPos;

	void Start () {
		
	}
	
	void Update () {
		
        if(Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    spawnFX(touch.position);
                }
            }
        }

	}

    private void spawnFX(Vector3 pos)
    {
        clickPos = pos;

        // ScreenToWorldPoint takes z as distance from the camera; with touch z at 0 this puts the
        // point on the plane z = 0, e.g. a camera at z -10 gives 10.
        clickPos.z -= Camera.main.transform.position.z;

        tempGO = Instantiate(fxPrefab, Camera.main.ScreenToWorldPoint(clickPos), new Quaternion(), transform);
        tempGO.transform.localScale = Vector3.one / 10;
        Destroy(tempGO, 1f);

        AudioCenter.playSound(SoundFXPlayer.instance.mineClickID);
    }
}

/*
 * Moves the camera smoothly toward a target position every frame and runs a door-and-lift sequence
 * around each vertical shift. addPositionY closes the doors, waits one second in a coroutine, then
 * moves the target's Y and clears played. LateUpdate steps the camera toward the target and, once
 * the Y coordinate arrives, sets played again, re-enables the Mine's up and down buttons, fires
 * the current storey's outdoor "open" trigger if it has one, and reopens the doors.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    private Transform cameraTransform;
    /// <summary>
    /// Target position the camera moves toward; only its Y is changed after Start.
    /// </summary>
    private Vector3 towardsVector;
    private Mine mine;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private float speed = 10;
    /// <summary>
    /// False between a shift being applied and the camera reaching it, so the arrival steps run
    /// once per move.
    /// </summary>
    private bool played = true;

    private void Start()
    {
        cameraTransform = transform;
        // Starting the target at the current position means no movement until addPositionY is
        // called.
        towardsVector = cameraTransform.position;
        mine = FindObjectOfType<Mine>();
        openDoors();
    }

    private void LateUpdate()
    {
        // Steps at most speed units per second, e.g. speed 10 with a 0.02 s frame moves 0.2 units.
        cameraTransform.position = Vector3.MoveTowards(cameraTransform.position, towardsVector, Time.deltaTime * speed);
        if (!played)
        {
            // Exact equality is reached because MoveTowards returns the target itself once the
            // remaining distance fits in one step.
            if (cameraTransform.position.y == towardsVector.y)
            {
                played = true;
                mine.upBtn.interactable = true;
                mine.downBtn.interactable = true;
                mine.upBtn.GetComponent<Image>().sprite = mine.inacitveBtnSprite;
                mine.downBtn.GetComponent<Image>().sprite = mine.inacitveBtnSprite;
                // The storey is found by casting currentType to an int index; storeys without an
                // outdoor animator are skipped.
                if(mine.mineStoreys[(int)mine.currentType].outDoorsAC != null)
                {
                    mine.mineStoreys[(int)mine.currentType].outDoorsAC.SetTrigger("open");
                }
                
                openDoors();
            }
        }

    }

    public void addPositionY(float shift)
    {
        closeDoors();
        StartCoroutine(delay(shift));
    }
    IEnumerator delay(float shift)
    {
        // The target only changes after one second, so the camera holds still while the Close
        // animation starts.
        yield return new WaitForSeconds(1);
        towardsVector.y += shift;
        played = false;
    }

    public void openDoors()
    {
        animator.SetTrigger("Open");
    }

    public void closeDoors()
    {
        animator.SetTrigger("Close");
    }
}

/*
 * Holds one shared compile-time constant, freezeTime, set to 8.
 */
using UnityEngine;

public class ConstantsAndStuff : MonoBehaviour {
    public const float freezeTime = 8f;
}

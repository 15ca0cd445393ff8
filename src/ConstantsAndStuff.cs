using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds shared game constants.
/// </summary>
public class ConstantsAndStuff : MonoBehaviour {
    /// <summary>
    /// A duration in seconds.
    /// </summary>
    public const float freezeTime = 8f;
}

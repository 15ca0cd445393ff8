/*
 * Only holds references, set in the inspector, to a GameMechanic, a PlayerControl and the game
 * field object.
 */
using UnityEngine;

public class LinkLibrary : MonoBehaviour
{
    public GameMechanic gameMechanic;
    public PlayerControl playerControl;
    public GameObject gameField;

    void Start()
    {
        
    }
    

    void Update()
    {
        
    }
}

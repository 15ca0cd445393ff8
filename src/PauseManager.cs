/*
 * Toggles a pause menu with Escape or setPause, freezing time with timeScale 0. It refreshes
 * GameMechanic's mission text before showing the menu.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour
{
    public GameObject pauseMenu;
    GameMechanic gameMechanic;

    [HideInInspector] public bool isPaused;

    // Start is called before the first frame update
    void Start()
    {
        gameMechanic = FindObjectOfType<GameMechanic>();
        pauseMenu.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // victory is also set between waves, so Escape does nothing while the next-wave panel is
        // open.
        if (gameMechanic.victory || gameMechanic.lose)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            setPause();
        }
    }

    public void setPause()
    {
        if (!isPaused)
        {
            gameMechanic.updateMissionInfo();
            pauseMenu.SetActive(true);
            isPaused = true;
            Time.timeScale = 0;
        }
        else
        {
            pauseMenu.SetActive(false);
            isPaused = false;
            Time.timeScale = 1;
        }
    }
}

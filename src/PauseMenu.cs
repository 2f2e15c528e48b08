/*
 * Escape toggles a pause menu by setting Time.timeScale and a static flag; menu buttons return to
 * the previous build-index scene, reload the current scene, quit, or restore the player's health.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Static, so the paused state is shared by every instance and survives scene loads.
    /// </summary>
    public static bool GameIsPaused = false;
    [SerializeField] private GameObject pauseMenuUI;
    [SerializeField] private GameObject player;
    private CharacterStats playerStats;

    private void Start()
    {
        playerStats = player.GetComponent<CharacterStats>();
    }
    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameIsPaused)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }
    }

    public void Resume()
    {
        pauseMenuUI.SetActive(false);
        Time.timeScale = 1f;
        GameIsPaused = false;
    }

    public void Pause()
    {
        pauseMenuUI.SetActive(true);
        // A time scale of zero halts physics and scaled time, but Update still runs, so Escape can
        // still resume.
        Time.timeScale = 0f;
        GameIsPaused = true;
    }

    public void Menu()
    {
        // Loads the scene one build index below the current one, so the menu scene must sit just
        // before this level in the build list.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
        // As in Unstuck, Resume brings time scale back to 1 and clears the paused flag.
        Resume();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Unstuck()
    {
        // Reloads the current scene; Time.timeScale is static and is not reset by the load, so
        // Resume must follow.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        Resume();
    }

    public void heal()
    {
        // Restores current health to the base value.
        playerStats.SetCurrentHealth(playerStats.GetBaseHealth());
    }
}

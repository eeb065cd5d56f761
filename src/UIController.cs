/*
 * Handles pausing and scene changes for the game scene. P or Escape flips between paused, with the
 * pause menu shown and timeScale 0, and resumed. Awake resumes first, so the scene starts unpaused
 * with the menu hidden. OnBoarding's Start runs after all Awakes and can still freeze time.
 * Restart and main menu load scenes by name and set timeScale back to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIController : MonoBehaviour
{
    public GameObject pauseMenu;
    public GameObject winScreen;
    public string gameScene = "TESTgrafici";
    public string mainMenuScene = "MainMenuScene";

    private bool gamePaused;

    void Awake() 
    {
        ResumeGame();
    }

    void Update() {
        // The else-if makes one key press either pause or resume, never both in the same frame.
        if((Input.GetKeyDown(KeyCode.P) && !gamePaused) || (Input.GetKeyDown(KeyCode.Escape) && !gamePaused))
        {
            PauseGame();
        }
        else if((Input.GetKeyDown(KeyCode.P) && gamePaused) || (Input.GetKeyDown(KeyCode.Escape) && gamePaused))
        {
            ResumeGame();
        }
    }

    public void PauseGame()
    {
        pauseMenu.SetActive(true);
        gamePaused = true;
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        pauseMenu.SetActive(false);
        gamePaused = false;
        Time.timeScale = 1f;
    }

    public void RestartScene()
    {
        SceneManager.LoadScene(gameScene);
        // LoadScene completes on a later frame, so timeScale is already 1 when the reloaded scene
        // starts.
        Time.timeScale = 1f;
    }

    public void ReturnToMainMenu()
    {
        SceneManager.LoadScene(mainMenuScene);
        Time.timeScale = 1f;
    }
}

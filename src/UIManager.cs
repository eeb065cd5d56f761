using UnityEngine;
using UnityEngine.SceneManagement; // Necessario per caricare le scene
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Slider musicSlider;
    public Slider SFXSlider;

    public string mainSceneName = "TESTGrafici";

    private void Start()
    {
        AudioManager.instance.PlayMusic("Menu");
    }

    // Funzione per iniziare il gioco
    public void Play()
    {
        // The load completes later, so stopping the music below still runs in this frame.
        SceneManager.LoadScene(mainSceneName);
        
        AudioManager.instance.musicSource.Stop();
    }

    // Funzione per uscire dal gioco
    public void Exit()
    {
        Application.Quit();
    }
}

/*
 * Binds two UI sliders to exposed AudioMixer parameters named music and sfx, and stores the slider
 * values in PlayerPrefs. On Start it restores both saved values if both keys exist; otherwise it
 * applies and saves the sliders' current values.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MusicSettings : MonoBehaviour
{
    [SerializeField] private AudioMixer mixer;
    
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider sfxSlider;
    
    void Start()
    {
        if (PlayerPrefs.HasKey("musicVolume") && PlayerPrefs.HasKey("sfxVolume"))
        {
            LoadVolume();
        }
        else
        {
            SetMusicVolume();
            SetSFXVolume();
        }
    }
    
    public void SetMusicVolume()
    {
        float volume = musicSlider.value;
        // Converts the linear slider value to decibels: 1 gives 0 dB, 0.5 about -6 dB, and 0.1
        // gives -20 dB.
        mixer.SetFloat("music", Mathf.Log10(volume) * 20);
        PlayerPrefs.SetFloat("musicVolume", volume);
        
    }
    public void SetSFXVolume()
    {
        float volume = sfxSlider.value;
        mixer.SetFloat("sfx", Mathf.Log10(volume) * 20);
        PlayerPrefs.SetFloat("sfxVolume", volume);
    }
    
    private void LoadVolume()
    {
        // The slider values are set first because SetMusicVolume and SetSFXVolume read them back.
        musicSlider.value = PlayerPrefs.GetFloat("musicVolume");
        sfxSlider.value = PlayerPrefs.GetFloat("sfxVolume");
        
        SetMusicVolume();
        SetSFXVolume();
    }
}

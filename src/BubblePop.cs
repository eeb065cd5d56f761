/*
 * Short-lived burst object spawned where a bubble pops. On Start it plays a random BubbleBurst
 * clip on its own AudioSource and destroys itself after 0.25 seconds. Explode2 instead picks a
 * clip by the runtime type of the component passed in.
 */
using UnityEngine;

public class BubblePop : MonoBehaviour
{
    private AudioSource _audioSource;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    public void Start()
    {
        AudioManager.instance.PlaySFXRandomized(_audioSource, AudioManager.instance.BubbleBurst);
        // The object lives 0.25 seconds regardless of clip length, and the clip stops when its
        // AudioSource is destroyed.
        Destroy(gameObject, 0.25f);

    }

    /// <summary>
    /// Type checks run in order. Any other component, or null, falls through to the random burst.
    /// </summary>
    public void Explode2(Component bubbleType)
    {
        if(bubbleType is Bubble)
        {
            AudioManager.instance.PlaySFXRandomized(_audioSource, AudioManager.instance.BubbleBurst);

        }
        else if(bubbleType is BubbleSpecial)
        {
            AudioManager.instance.PlaySFX(_audioSource,"Bomb", 1);
        }
        else if(bubbleType is SpicyBubble)
        {
            AudioManager.instance.PlaySFX(_audioSource,"SpiceBubbleBurst", 1);
        }
        else if(bubbleType is MicheleBolle)
        {
            AudioManager.instance.PlaySFX(_audioSource,"MichaelBubleBurst", 1);
        }
        else 
        {
            AudioManager.instance.PlaySFXRandomized(_audioSource, AudioManager.instance.BubbleBurst);
        }
    }
}

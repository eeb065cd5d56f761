/*
 * Blinks the SpriteRenderer on and off for a given time, then leaves it visible.
 */
using UnityEngine;
using System.Collections;

public class Flicker : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    IEnumerator StunnedEffect(float t, float i)
    {
        float elapsedTime = 0f;

        // Counts nominal waits rather than real time: t = 1 and i = 0.25 give four toggles before
        // the sprite is forced back on.
        while (elapsedTime < t)
        {
            spriteRenderer.enabled = !spriteRenderer.enabled; // Attiva/disattiva lo SpriteRenderer

            yield return new WaitForSeconds(i);
            elapsedTime += i;
        }

        spriteRenderer.enabled = true;
    }

    public void StartStunnedEffect(float time, float flickerIntensity)
    {
        StartCoroutine(StunnedEffect(time, flickerIntensity));
    }
}

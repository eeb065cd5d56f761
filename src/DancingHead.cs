/*
 * Bobs the object up and down around its starting position on a sine wave. BoostWaveSpeed speeds
 * the wave up for boostDuration seconds and plays confetti if one is assigned.
 */
using UnityEngine;

public class DancingHead : MonoBehaviour
{
    [Header("Wave Settings")]
    [SerializeField] private float waveSpeed = 1f; 
    [SerializeField] private float waveDistance = 0.5f;
    private float originalWaveSpeed;
    private Vector3 startPosition;
    public float boostDuration;
    public float boostAmount;
    public ParticleSystem confetti;

    private void Awake()
    {
        startPosition = transform.position;
        originalWaveSpeed = waveSpeed;
    }

    private void Update()
    {
        // The offset swings between -waveDistance and +waveDistance; with waveSpeed 1, one full
        // cycle takes about 6.28 seconds.
        float waveOffset = Mathf.Sin(Time.time * waveSpeed) * waveDistance;
        transform.position = startPosition + new Vector3(0, waveOffset, 0);
        
    }

    public void BoostWaveSpeed()
    {
        StartCoroutine(TemporarySpeedBoost(boostDuration));
    }

    private System.Collections.IEnumerator TemporarySpeedBoost(float duration)
    {
        // Overlapping boosts multiply the already boosted speed, and the first one to finish
        // restores the original value.
        waveSpeed *= boostAmount; 

        if (confetti != null)
            confetti.Play(); 

        yield return new WaitForSeconds(duration);
        waveSpeed = originalWaveSpeed; 
    }
}

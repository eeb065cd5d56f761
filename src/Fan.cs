/*
 * Pushes bubbles that enter its trigger along its own up axis. Each bubble inside gets a coroutine
 * that adds a force every 0.05 seconds, falling off with distance from fanPivotTransform;
 * fanCoroutines stores it so exit can stop it. ToggleActive and AddFanPower change the force and
 * the particle emission together, using the defaults captured in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fan : MonoBehaviour
{
    public Transform fanPivotTransform;
    public float fanLength;
    
    /// <summary>
    /// Keyed by bubble GameObject. Dictionary.Add throws if the same object enters twice without
    /// exiting, and the indexer in OnTriggerExit2D throws for an object that was never added.
    /// </summary>
    public Dictionary<GameObject, Coroutine> fanCoroutines = new Dictionary<GameObject, Coroutine>();


    public float fanForce ;
    public float defaultFanForce;
    bool fanActive = true; 

    public ParticleSystem fanParticleSystem;
    public float defaultFanParticleEmissionRate ;
    public float minimumForceMultiplier;
    
    public Vector3 forceDirection;
    private SpriteRenderer _spriteRenderer;

    

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Captured before any AddFanPower call, so power steps and resets start from the inspector
        // value.
        defaultFanForce = fanForce;
        defaultFanParticleEmissionRate = fanParticleSystem.emission.rateOverTime.constant;
    }

    void Start()
    {
        // Stretches the fan along local y by fanLength. The particle lifetime grows in step,
        // scaled by the parents' y scale (lossy divided by local).
        transform.localScale = new Vector3(1, fanLength, 1);
        ParticleSystem.MainModule main = fanParticleSystem.main;
        float parentYScale = transform.lossyScale.y / transform.localScale.y;
        main.startLifetime = 0.108f * fanLength*parentYScale;
    }

    void Update()
    {
        // Recomputed every frame so a rotated fan pushes along its current up axis.
        forceDirection = transform.TransformDirection(Vector3.up);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Bubble"))
        {
            Coroutine coroutine = StartCoroutine(BubbleForceCoroutine(other.gameObject));
            fanCoroutines.Add(other.gameObject, coroutine);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Bubble"))
        {
            StopCoroutine(fanCoroutines[other.gameObject]);
            fanCoroutines.Remove(other.gameObject);
        }
    }

    public void ToggleActive()
    {
        fanActive = !fanActive;
        var emission = fanParticleSystem.emission;
        if (!fanActive)
        {
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
            // Both branches reset fanForce to its default, dropping any AddFanPower boost. Pausing
            // comes from zero emission plus the fanActive check in the coroutine.
            fanForce = defaultFanForce;
        }
        else
        {
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(defaultFanParticleEmissionRate);
            fanForce = defaultFanForce;
        }
    }

    
    public void AddFanPower()
    {
        // Example: with default force 2 and rate 10, one call gives force 4 and emission 4 * 10 *
        // 0.5 = 20; a second call gives 6 and 30.
        fanForce += defaultFanForce;
        var emission = fanParticleSystem.emission;
        emission.rateOverTime = new ParticleSystem.MinMaxCurve( fanForce * defaultFanParticleEmissionRate * 0.5f);
        

    }

    IEnumerator BubbleForceCoroutine(GameObject bubble)
    {
        // The first push comes 0.1 seconds after the bubble enters.
        yield return new WaitForSeconds(0.1f); //fanTimeDelay
        while (true)
        {
            if (fanActive == true)
            {
                
            Vector2 bubblePos = bubble.transform.position;
            float distance = Vector2.Distance(fanPivotTransform.position, bubblePos);

// Calcola la forza in base alla distanza
            float clampedDistance = Mathf.Clamp01(1 / ((distance * distance) + 1f)); //distance mappato tra 0 e 1
            Vector3 distanceFanForce =  fanForce * clampedDistance * forceDirection; //direction fan
            
                // AddForce uses ForceMode2D.Force by default, applied once per 0.05-second step
                // rather than every physics step.
                bubble.GetComponent<Rigidbody2D>().AddForce(distanceFanForce);
            }

            yield return new WaitForSeconds(0.05f);
        }

    }
}

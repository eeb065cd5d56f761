/*
 * Spawns bubbles from this object's position on a fixed interval, choosing between bomb, spicy,
 * MicheleBolle and normal prefabs with one random roll. IsTreshHoldRespected gates spawning by
 * comparing elapsed game time and the summed points of normal bubbles on screen against staged
 * limits. Bubbles report their points back through RemoveMyBubblePoints when they pop. StormBubble
 * pops every bubble found by tag, one after another.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class BubbleSpawner : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so scripts that read BubbleSpawner.instance need this Start to have run
    /// first.
    /// </summary>
    public static BubbleSpawner instance;
    /// <summary>
    /// Each of the three values is compared with the same roll of 0 to 99; they are not added
    /// together. With all three at 10, only rolls 0 to 9 give a special bubble, and the on-screen
    /// flags decide which one.
    /// </summary>
    public int BombBubbleProbability = 10;
    public int SpicyBibbleProbability = 10;
    public int MaMicheleBolleViene = 10;
    public float spawnTime = 5f;
    public bool isBombOnTheScreen;
    public bool isSpicyOnTheScreen;
    

    public GameObject bubblePrefab;
    public GameObject specialBubblePrefab;
    public GameObject spicyBubblePrefab;
    public GameObject micheleBolle;
    
    public GameObject[] bubblesArray;

    /// <summary>
    /// Points of normal bubbles spawned here, minus the points reported when bubbles pop.
    /// </summary>
    public float totalInGameBubbleScore;

    public float[] timeTresholds;
    public float[] TresholdsPoints;
    
    int thresholdIndex = 0;

    public bool gameOver;
    private float gameTime = 0;


    void Start()
    {
        instance = this;
        StartCoroutine(SpawnBubbles());
    }

    void Update()
    {
        // Rebuilt every frame so a storm starts from a current list of tagged bubbles.
        bubblesArray = GameObject.FindGameObjectsWithTag("Bubble");
        
        // Without a GameManager, the spawner keeps its own clock from frame deltas.
        if(GameManager.Instance != null)
            gameTime = GameManager.Instance.time;
        else
            gameTime += Time.deltaTime; 
    }

    IEnumerator SpawnBubbles()
    {
        while (true)
        {
            // Both arguments are ints, so the integer overload is used and the roll is 0 to 99.
            float rand = Random.Range(0, 100);  
            print("RNG:" + rand);
            
            if (IsTreshHoldRespected())
            {
                Debug.Log("Spawning Bubbles");
                // Only normal bubbles use this jittered position, up to one unit from the spawner;
                // special ones appear at its exact position.
                Vector3 spawnPos = transform.position + (Vector3)Random.insideUnitCircle;
                
                
                // Example with the defaults: roll 5 spawns a bomb unless one is flagged on screen,
                // then a spicy bubble unless that is flagged too, then a MicheleBolle. Roll 50
                // spawns a normal bubble.
                if (rand < BombBubbleProbability && !isBombOnTheScreen)
                {
                    Instantiate(specialBubblePrefab, transform.position, Quaternion.identity);
                    isBombOnTheScreen = true;
                }
                else if (rand < SpicyBibbleProbability && !isSpicyOnTheScreen)
                {
                    Instantiate(spicyBubblePrefab, transform.position, Quaternion.identity);
                    isSpicyOnTheScreen = true;
                }
                else if (rand < MaMicheleBolleViene)
                {
                    Instantiate(micheleBolle, transform.position, Quaternion.identity);
                }
                else
                {
                    // Only normal bubbles add to the total, read from the new instance's Bubble
                    // component.
                    totalInGameBubbleScore += Instantiate(bubblePrefab, spawnPos, Quaternion.identity).GetComponent<Bubble>().points;
                }
            }
            else if(GameManager.Instance == null)
            {
                // When there is no GameManager and spawning is blocked, every loop pass starts
                // another storm over the current bubbles.
                StartCoroutine(StormBubbleCoroutine());
            }
            yield return new WaitForSeconds(spawnTime);
        }
    }

    public void RemoveMyBubblePoints(float myBubblePoints)
    {
        totalInGameBubbleScore -= myBubblePoints;
    }


    public bool IsTreshHoldRespected()
    {
        // thresholdIndex advances at most one stage per call, and after the last threshold nothing
        // spawns again. TresholdsPoints needs at least as many entries. Example: times {30, 60}
        // with points {50, 100} spawn while the total is under 50 until 30 s, under 100 until
        // 60 s, then never.
        if (thresholdIndex >= timeTresholds.Length) return false;
        if (gameTime > timeTresholds[thresholdIndex])
            thresholdIndex++;
        if (thresholdIndex >= timeTresholds.Length) return false;

        return (gameTime < timeTresholds[thresholdIndex] && totalInGameBubbleScore < TresholdsPoints[thresholdIndex] && !gameOver);
    }

    public void StormBubble()
    {
        StartCoroutine(StormBubbleCoroutine());
        // Clearing the flag lets a later roll spawn a bomb again.
        isBombOnTheScreen = false;
    }

    public IEnumerator StormBubbleCoroutine()
    {
        // Iterates the array held by the field when the coroutine started. Unity's null check also
        // skips bubbles destroyed during the delays.
        foreach (GameObject bubble in bubblesArray)
        {
            if (bubble != null)
            {
                if (bubble.GetComponent<SpicyBubble>() != null)
                    bubble.GetComponent<SpicyBubble>().PopSpicyBubble();
                else if(bubble.GetComponent<MicheleBolle>() != null)
                    bubble.GetComponent<MicheleBolle>().PopBubble();
                else
                {
                    bubble.GetComponent<Bubble>().PopBubble();
                    this.RemoveMyBubblePoints(bubble.GetComponent<Bubble>().points);
                }
            }

            // Waits 0 to 0.1 seconds between pops, so the bubbles burst one after another rather
            // than all at once.
            yield return new WaitForSeconds(Random.Range(0, 0.1f)); 
        }
        
    }

    public void GameOver()
    {
        gameOver = true;
        
    }
}

/*
 * Normal scoring bubble: it plays a spawn sound on its own AudioSource, drifts with random
 * sideways impulses, and reacts to what it hits. Landing on the floor pops it and credits its
 * points through GameManager, chosen by which side of x = 0 it fell on. Touching a player stuns
 * that player, and meeting an equal-valued bubble merges the two. Every pop also tells
 * BubbleSpawner to subtract the points from the running total that throttles new spawns.
 */
using System.Collections;
using TMPro; 
using UnityEngine;

public class Bubble : MonoBehaviour
{
    /// <summary>
    /// Starts at 0.05, but Update overwrites it with instabilityQuantum every frame, so only the
    /// nudge fired from Start uses the larger value.
    /// </summary>
    private float instabilityForce = 0.05f;
    public float instabilityQuantum = 0.001f;
    
    private Rigidbody2D _rigidbody2D;
    public GameObject pop;
    private AudioSource audioSource;
    [Space] 
    private TextMeshProUGUI pointsText;
    public int points = 10;
    
    void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
    }
    
    void Start()
    {
        AudioManager.instance.PlaySFXRandomized(audioSource, AudioManager.instance.BubbleSpawn);
        StartCoroutine(Nudge());
        
        // The label lives on a child object. If none is found, UpdatePointsText logs a warning
        // instead of failing.
        pointsText = GetComponentInChildren<TextMeshProUGUI>();
        UpdatePointsText();
    }
    
    void Update()
    {
        instabilityForce = instabilityQuantum;
    }
    
    /// <summary>
    /// Every 0 to 0.5 seconds, pushes the bubble at right angles to its current velocity, to one
    /// side or the other at random. At zero velocity, normalized yields a zero vector, so a resting
    /// bubble gets no push.
    /// </summary>
    IEnumerator Nudge()
    {

        while (true)
        {
            int nudgeDirection = Random.Range(0, 2) == 0 ? 1 : -1;
            Vector3 perpendicularDirection = new Vector2(-_rigidbody2D.velocity.y, _rigidbody2D.velocity.x).normalized;
            
            _rigidbody2D.AddForce(perpendicularDirection * nudgeDirection * instabilityForce, ForceMode2D.Impulse);
            yield return new WaitForSeconds(Random.Range(0f, 0.5f));
        }
        
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Floor"))
        {
            PopBubble();
            
            // A landing at x > 0 passes true to AddScore; one at x <= 0 passes false.
            if (gameObject.transform.position.x > 0)
            {
                GameManager.Instance.AddScore(true, points);
                print($"{points} points to left player!");
            }
            else
            {
                GameManager.Instance.AddScore(false, points);
                print($"{points} points to right player!");
            }
            
            BubbleSpawner.instance.RemoveMyBubblePoints(points);
            
        }

        if (collision.gameObject.CompareTag("Bubble"))
        {
            Bubble otherBubble = collision.gameObject.GetComponent<Bubble>();
            // Only equal values merge, so 10 and 10 make 20 and two 20s make 40; a 40 never merges
            // further. Doubling keeps BubbleSpawner's total unchanged, since two bubbles of p
            // become one of 2p.
            if (otherBubble != null && otherBubble.points == this.points)
            {
                if(points == 40)
                    return;
                 
                Vector3 directionTowardsOtherBubble = (collision.transform.position - transform.position).normalized;
                float pushAmount = 0.1f;
                // Shifts the surviving bubble 0.1 units toward where the absorbed one was.
                transform.position += directionTowardsOtherBubble * pushAmount;
                
                // Scale grows by 1.5 per merge, so a 40-point bubble, two merges up from 10, is
                // 2.25 times the base size.
                transform.localScale *= 1.5f;
                points *= 2;
                AudioManager.instance.PlaySFXRandomized(audioSource, AudioManager.instance.BubbleMerge);
                
                Destroy(collision.gameObject); 
                UpdatePointsText();
            }
        }
        
        if (collision.gameObject.CompareTag("PlayerLeft"))
        {
            // The tag decides the flag passed: PlayerLeft gives true, PlayerRight gives false. The
            // stun length comes from GameManager.stunTime.
            PlayersController.Instance.StunPlayer(true, GameManager.Instance.stunTime);
            PopBubble();
            BubbleSpawner.instance.RemoveMyBubblePoints(points);
           
        }
        if (collision.gameObject.CompareTag("PlayerRight"))
        {
            PlayersController.Instance.StunPlayer(false, GameManager.Instance.stunTime); 
            PopBubble();
            BubbleSpawner.instance.RemoveMyBubblePoints(points);
        }
    }

    /// <summary>
    /// Spawns the pop prefab, whose BubblePop plays the burst sound, then removes this bubble.
    /// Callers adjust the spawner total themselves.
    /// </summary>
    public void PopBubble()
    {
        Instantiate(pop, gameObject.transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
    
    void UpdatePointsText()
    {
        if (pointsText != null)
        {
            pointsText.text = points.ToString();
        }
        else
        {
            Debug.LogWarning("TextMeshProUGUI non trovato nel gameObject figlio.");
        }
    }
}

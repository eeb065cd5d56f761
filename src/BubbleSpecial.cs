/*
 * Bomb bubble: it drifts with the same random sideways nudges as a normal bubble. On touching the
 * floor or either player, it spawns its pop effect, starts BubbleSpawner's storm and destroys
 * itself. It awards no score and leaves the spawner's point total alone.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BubbleSpecial : MonoBehaviour
{
    /// <summary>
    /// Overwritten by instabilityQuantum each frame, so only the first nudge uses 0.05.
    /// </summary>
    private float instabilityForce = 0.05f;
    public float instabilityQuantum = 0.001f;
    private Rigidbody2D _rigidbody2D;
    public GameObject pop;
    [Space]
    public int points = 10;

    void Start()
    {
        // Fetched in Start just before Nudge, which reads the velocity on its first pass.
        _rigidbody2D = GetComponent<Rigidbody2D>();
        StartCoroutine(Nudge());
    }

    void Update()
    {
        instabilityForce = instabilityQuantum;
    }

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
            Instantiate(pop, gameObject.transform.position, Quaternion.identity);
            
            // Both sides trigger the same storm. StormBubble also clears isBombOnTheScreen so
            // another bomb may spawn.
            if (gameObject.transform.position.x > 0)
            {
                BubbleSpawner.instance.StormBubble();
                print("ho toccato");
            }
            else
            {
                BubbleSpawner.instance.StormBubble();
                print("ho toccato");
            }

            Destroy(gameObject);
            
        }
        
     
        if (collision.gameObject.CompareTag("PlayerLeft"))
        {
            BubbleSpawner.instance.StormBubble();
            Instantiate(pop, gameObject.transform.position, Quaternion.identity);
            Destroy(gameObject);
           
        }
        if (collision.gameObject.CompareTag("PlayerRight"))
        {
            BubbleSpawner.instance.StormBubble();
            Instantiate(pop, gameObject.transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}

/*
 * A bubble that drifts with small random sideways pushes and, when it pops, grants a timed fan
 * effect to one player through PlayersController. Nudge loops for the bubble's lifetime, pushing
 * at right angles to the current velocity in a random direction every 0 to 0.5 s. Floor contact
 * picks the player by which half of the screen the bubble is in. Player contact gives the effect
 * to the other player. Each pop spawns the pop prefab, clears BubbleSpawner's isSpicyOnTheScreen
 * and destroys the bubble.
 */
using System.Collections;
using UnityEngine;

public class SpicyBubble : MonoBehaviour
{
    public float instabilityQuantum = 0.001f;
    private float instabilityForce = 0.05f;

    [Space] public int points = 10;
    private Rigidbody2D _rigidbody2D;

    public GameObject pop;

    // Start is called before the first frame update
    void Start()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        // StartCoroutine runs Nudge up to its first yield right away, so the first push uses the
        // 0.05 initial force.
        StartCoroutine(Nudge());
    }

    // Update is called once per frame
    void Update()
    {
        // From the first frame on, every push uses instabilityQuantum.
        instabilityForce = instabilityQuantum;
    }

    IEnumerator Nudge()
    {
        while (true)
        {
            int dir = Random.Range(0, 2) == 0 ? 1 : -1;
            // Rotating the velocity 90 degrees gives the sideways direction, e.g. (3, 4) becomes
            // (-4, 3), normalized to (-0.8, 0.6). A zero velocity normalizes to zero, so no push
            // is applied.
            Vector3 nudgeDirection =
                new Vector2(-_rigidbody2D.velocity.y, _rigidbody2D.velocity.x).normalized;
            _rigidbody2D.AddForce(nudgeDirection * dir * instabilityForce, ForceMode2D.Force);
            yield return new WaitForSeconds(Random.Range(0f, 0.5f));
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Floor"))
        {
            Instantiate(pop, this.gameObject.transform.position, new Quaternion());

            // Landing at x > 0 triggers the left player's fans; landing at x = 0 or less triggers
            // the right player's.
            if (this.gameObject.transform.position.x > 0)
            {
                PlayersController.Instance.SpicyBubbleL();

                print("ho toccato");
            }
            else
            {
                PlayersController.Instance.SpicyBubbleR();
                print("ho toccato");
            }

            BubbleSpawner.instance.isSpicyOnTheScreen = false;
            Destroy(gameObject);
        }

        // A touch from the left player triggers the right player's fans.
        if (collision.gameObject.CompareTag("PlayerLeft"))
        {
            PlayersController.Instance.SpicyBubbleR();

            Instantiate(pop, this.gameObject.transform.position, new Quaternion());

            BubbleSpawner.instance.isSpicyOnTheScreen = false;
            Destroy(gameObject);
        }

        if (collision.gameObject.CompareTag("PlayerRight"))
        {
            PlayersController.Instance.SpicyBubbleL();
            PopSpicyBubble();
        }
    }

    public void PopSpicyBubble()
    {
        Instantiate(pop, this.gameObject.transform.position, new Quaternion());

        BubbleSpawner.instance.isSpicyOnTheScreen = false;
        Destroy(gameObject);
    }
}

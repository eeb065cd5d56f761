/*
 * Special bubble that spawns and drifts like a normal one but never merges or scores. On the floor
 * it simply pops. Touching a player calls PlayersController.MoveRandomly, plays the MichaelBuble
 * clip from that side's audio source, and pops. Each pop passes its points to
 * BubbleSpawner.RemoveMyBubblePoints.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class MicheleBolle : MonoBehaviour
{
    private float instabilityForce = 0.05f;
    public float instabilityQuantum = 0.001f;
    private Rigidbody2D _rigidbody2D;
    public GameObject pop;
    
    [Space] 
    private TextMeshProUGUI pointsText;
    private AudioSource audioSource;
    
    /// <summary>
    /// Has no default, so it is 0 unless set on the prefab; that amount is what is shown and what
    /// is removed from the spawner total.
    /// </summary>
    public int points;
    void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
    }
    
    void Start()
    {
        AudioManager.instance.PlaySFXRandomized(audioSource, AudioManager.instance.BubbleSpawn);
        StartCoroutine(Nudge());
            pointsText = GetComponentInChildren<TextMeshProUGUI>();
        UpdatePointsText();
    }
    
    void Update()
    {
        // Same per-frame override as in Bubble: after Start, nudges use instabilityQuantum.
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
            // Same effect as PopBubble, written inline.
            Instantiate(pop, gameObject.transform.position, Quaternion.identity);
        
            BubbleSpawner.instance.RemoveMyBubblePoints(points);
            Destroy(gameObject);
        }

        if (collision.gameObject.CompareTag("PlayerLeft"))
        {
            
            // A PlayerLeft hit passes false; a PlayerRight hit passes true.
            PlayersController.Instance.MoveRandomly(false);
            // Looked up by name in AudioManager.sfxSounds, so an unknown name plays nothing.
            AudioManager.instance.PlaySFXLeft("MichaelBuble");
            PopBubble();
            BubbleSpawner.instance.RemoveMyBubblePoints(points);
        }
        if (collision.gameObject.CompareTag("PlayerRight"))
        {
            PlayersController.Instance.MoveRandomly(true);
            AudioManager.instance.PlaySFXRight("MichaelBuble");
            PopBubble();
            BubbleSpawner.instance.RemoveMyBubblePoints(points);
        }
    }

    public void PopBubble()
    {
        Instantiate(pop, gameObject.transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Shows points on the child text. It is called once from Start, since points never changes in
    /// this class.
    /// </summary>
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

/*
 * Tracks whether this object touches a Floor-tagged collider, and reports each new floor contact
 * to PlayersController as a landing.
 */
using UnityEngine;

public class CollisionDetector : MonoBehaviour
{
    public bool istouchGrass = false;
    
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Floor"))
        {
            istouchGrass = true;
            // Runs on every Floor contact that begins, so touching a second floor collider reports
            // another landing.
            HasLanded();
        }
        
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Floor"))
        {
            istouchGrass = false;
        }
    }


    private void HasLanded()
    {
        PlayersController.Instance.PlayerHasLanded(this);
    }
}

/*
 * Freezes the game at scene start by setting Time.timeScale to 0. It then waits for the left
 * player's S key and the right player's down key. Each press swaps that player's start prompt for
 * a ready prompt. Once both have pressed, time resumes and the object destroys itself.
 */
using UnityEngine;

public class OnBoarding : MonoBehaviour
{
    private bool hasPressedS;
    private bool hasPressedDown;

    public KeyCode down;

    public GameObject readyGreen;
    public GameObject readyYellow;

    public GameObject startGreen;
    public GameObject startYellow;

    // Start is called before the first frame update
    void Start()
    {
        Time.timeScale = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(down))
        {
            startGreen.SetActive(false);
            readyGreen.SetActive(true);
            hasPressedDown = true;
        }

        if (Input.GetKeyDown("s"))
        {
            readyYellow.SetActive(true);
            startYellow.SetActive(false);
            hasPressedS = true;
        }

        // Both flags stay set once pressed, so the two keys can come in either order and on
        // different frames.
        if (hasPressedS && hasPressedDown)
        {
            Time.timeScale = 1;
            Destroy(gameObject);
        }
    }
}

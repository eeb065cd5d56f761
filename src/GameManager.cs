/*
 * Keeps the match state as a singleton: both players' scores against maxScore, a running clock,
 * and the crowd and audio reactions to scoring. Start zeroes both scores, collects the gnome
 * objects by tag, then starts ambient sound and a delayed bell-then-music sequence. AddScore is
 * the scoring entry point. It updates one side's total and label, speeds up the waves of one gnome
 * group, and plays point and cheer sounds. It then calls CheckScore, which can show the win screen
 * and tell BubbleSpawner the game is over.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the first instance that wakes; PlayersController reads michaelTime through
    /// it.
    /// </summary>
    public static GameManager Instance; //Singleton

    /// <summary>
    /// CheckScore compares each total with &gt;=, so a point that overshoots the threshold still
    /// wins.
    /// </summary>
    [Header("Score")] public int maxScore;
    [Space] public int leftPlayerScore;
    public int rightPlayerScore;
    public TextMeshProUGUI leftScoreText;
    public TextMeshProUGUI rightScoreText;

    /// <summary>
    /// Advanced by scaled deltaTime, so the clock stands still whenever Time.timeScale is 0, as
    /// during onboarding or pause.
    /// </summary>
    [Header("Time")] public float time;
    public TextMeshProUGUI timeText;

    public GameObject[] blueGnomes;
    public GameObject[] redGnomes;

    [Header("Global variables")] public float stunTime = 1;

    /// <summary>
    /// PlayersController.MoveRandomly uses this as the number of seconds a player is steered
    /// randomly.
    /// </summary>
    public float michaelTime = 3;

    //GameEndMenu
    [Header("WinScreen")]
    public GameObject playerLWinText;
    public GameObject playerRWinText;
    public GameObject winScreen;


    private void Awake()
    {
        // A later GameManager destroys its own GameObject and leaves Instance pointing at the
        // first one.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        leftPlayerScore = 0;
        leftScoreText.text = leftPlayerScore.ToString();

        rightPlayerScore = 0;
        rightScoreText.text = rightPlayerScore.ToString();

        // The tag lookup runs once here, so gnomes created later with these tags are not in the
        // arrays.
        blueGnomes = GameObject.FindGameObjectsWithTag("BlueGnome");
        redGnomes = GameObject.FindGameObjectsWithTag("RedGnome");

        StartGame();
    }

    /// <summary>
    /// Boosts the BlueGnome-tagged group; every object in it must carry a DancingHead component.
    /// </summary>
    public void RedCheers()
    {
        foreach (GameObject gnome in blueGnomes)
        {
            gnome.GetComponent<DancingHead>().BoostWaveSpeed();
        }
    }

    public void BlueCheers()
    {
        foreach (GameObject gnome in redGnomes)
        {
            gnome.GetComponent<DancingHead>().BoostWaveSpeed();
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateTime();
    }

    void UpdateTime()
    {
        time += Time.deltaTime;
        // The "0.00" format rounds to two decimals, e.g. 3.14159 shows as "3.14".
        timeText.text = time.ToString("0.00");
    }

    public void StartGame()
    {
        AudioManager.instance.PlayAmbient("Cheer_Ambience");
        StartCoroutine(PlayBellCoroutine());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so while onboarding holds timeScale at 0 the bell and music
    /// wait. Once time runs, the bell plays after 1 s and the main theme 0.5 s later.
    /// </summary>
    private IEnumerator PlayBellCoroutine()
    {
        yield return new WaitForSeconds(1);
        AudioManager.instance.PlaySFX("Bell", 0.08f);
        yield return new WaitForSeconds(0.5f);
        AudioManager.instance.PlayMusic("MainTheme");
    }

    /// <summary>
    /// A true leftPlayer adds to the left total and cheers the blue gnomes; false adds to the right
    /// total and cheers the red ones. The score is added as given, so a negative value lowers the
    /// total.
    /// </summary>
    public void AddScore(bool leftPlayer, int score)
    {
        if (leftPlayer)
        {
            RedCheers();
            leftPlayerScore += score;
            leftScoreText.text = leftPlayerScore.ToString();
            AudioManager.instance.PlaySFXRandomized(AudioManager.instance.PointRed);
            StartCoroutine(PlayCheersCoroutine(true));
        }
        else
        {
            BlueCheers();
            rightPlayerScore += score;
            rightScoreText.text = rightPlayerScore.ToString();
            AudioManager.instance.PlaySFXRandomized(AudioManager.instance.PointBlue);
            StartCoroutine(PlayCheersCoroutine(false));
        }

        CheckScore();
    }

    IEnumerator PlayCheersCoroutine(bool left)
    {
        // Each point starts its own coroutine, and the cheer starts after a random 0.05 to 0.3 s
        // delay.
        yield return new WaitForSeconds(Random.Range(0.05f, 0.3f));

        if (left)
        {
            AudioManager.instance.PlaySFXLeft(AudioManager.instance.CheersLeft);
        }
        else
        {
            AudioManager.instance.PlaySFXRight(AudioManager.instance.CheersRight);
        }
    }


    /// <summary>
    /// The two checks are separate ifs rather than else-if, and they run after every AddScore call.
    /// </summary>
    private void CheckScore()
    {
        if (leftPlayerScore >= maxScore)
        {
            Debug.Log("Left player wins!");
            ShowWinMenu();
            playerLWinText.SetActive(true);
        }

        if (rightPlayerScore >= maxScore)
        {
            Debug.Log("Right player wins!");
            ShowWinMenu();
            playerRWinText.SetActive(true);
        }
    }

    /// <summary>
    /// BubbleSpawner.GameOver is called before StormBubble.
    /// </summary>
    private void ShowWinMenu()
    {
        winScreen.SetActive(true);
        BubbleSpawner.instance.GameOver();
        BubbleSpawner.instance.StormBubble();
    }
}

/*
 * Drives one player's Animator and movement sounds from its own key bindings and Rigidbody2D.
 * Update plays the Run state on a horizontal key press and enters the jump state once per airtime.
 * It also feeds the absolute horizontal speed into the "Speed" parameter every frame.
 * PlayersController.PlayerHasLanded calls OnLanding, which clears the jump state. The sound
 * methods pick a random clip from AudioManager's lists, chosen by isPlayerLeft.
 */
using System;
using UnityEngine;

public class PlayerAnimManager : MonoBehaviour
{
    public Animator anim;

    public Rigidbody2D rb;

    public KeyCode rightButton;
    public KeyCode leftButton;
    public KeyCode jumpButton;

    /// <summary>
    /// Blocks new jump triggers until OnLanding resets it.
    /// </summary>
    private bool isJumping = false;

    private AudioSource _fanAudioSource;
    private AudioSource _moveAudioSource;

    public bool isPlayerLeft;

    private void Awake()
    {
        // Awake needs child objects named "FanAudioSource" and "MoveAudioSource", each with an
        // AudioSource.
        _fanAudioSource = transform.Find("FanAudioSource").GetComponent<AudioSource>();
        _moveAudioSource = transform.Find("MoveAudioSource").GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(rightButton) || Input.GetKeyDown(leftButton))
        {
            PlayerRun();
        }

        if (Input.GetKeyDown(jumpButton) && !isJumping)
        {
            PlayerJump();
        }

        // Mathf.Abs makes the value direction-free, so a velocity x of -5 and one of 5 both give
        // Speed 5.
        anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
    }

    public void PlayerIdle()
    {
    }

    public void PlayerJump()
    {
        isJumping = true;
        anim.SetBool("IsJumping", true);
    }

    public void PlayerRun()
    {
        // A run key pressed in the same frame as the jump key does not play Run, so only the
        // IsJumping change takes effect.
        if (!Input.GetKeyDown(jumpButton))
            anim.Play("Run");
    }

    public void OnLanding()
    {
        isJumping = false;
        anim.SetBool("IsJumping", false);
    }

    public void PlayFirstStep()
    {
        // Integer Random.Range excludes its upper bound, so ran is 0 or 1 and each clip list needs
        // at least two entries.
        int ran = UnityEngine.Random.Range(0, 2);
        if (isPlayerLeft)
        {
            _moveAudioSource.PlayOneShot(AudioManager.instance.Player1Left[ran].clip);
        }
        else
        {
            _moveAudioSource.PlayOneShot(AudioManager.instance.Player2Left[ran].clip);
        }
    }

    public void PlaySecondStep()
    {
        int ran = UnityEngine.Random.Range(0, 2);
        if (isPlayerLeft)
        {
            _moveAudioSource.PlayOneShot(AudioManager.instance.Player1Right[ran].clip);     
        }
        else
        {
            _moveAudioSource.PlayOneShot(AudioManager.instance.Player2Right[ran].clip);
        }
    }

    public void PlayerJumpSound()
    {
        int ran = UnityEngine.Random.Range(0, 2);
        if (isPlayerLeft)
        {
            _moveAudioSource.PlayOneShot(AudioManager.instance.Jump[ran].clip);
        }
        else
        {
             _moveAudioSource.PlayOneShot(AudioManager.instance.Jump[ran].clip);
        }
    }
}

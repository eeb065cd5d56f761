/*
 * Turns both players' keyboard input into Rigidbody2D motion, jumps and fan control, with separate
 * stun and fan-lockout state for each side. Update handles the left player, then the right. Unless
 * that side is stunned, it runs the charged or the dynamic jump depending on SaltoCaricato, sets
 * horizontal velocity from the held keys, and starts a timed fan toggle on S or DownArrow. Pending
 * spicy-bubble flags from SpicyBubbleL/R are consumed in Update even while stunned. A jump tilts
 * that side's three fans to dunk angles, and PlayerHasLanded restores them. StunPlayer and
 * MoveRandomly let other scripts freeze or randomly steer a player through coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayersController : MonoBehaviour
{
    /// <summary>
    /// Seconds a fan group stays toggled after an S or DownArrow press before it toggles back.
    /// </summary>
    public float toggleFanTimer = 1.5f;
    public float fanTurnRate = 30f;
    
    public float moveSpeed = 20f;
    public float minJumpForce;
    public float maxJumpForce;
    public float maxJumpTime;

    /// <summary>
    /// Resting Z angles in degrees for fans 0 to 2; both sides use them unmirrored.
    /// </summary>
    public float firstFanRotation = 0;
    public float secondFanRotation = -45;
    public float thirdFanRotation = 45;

    [Space]
    public float dunkFirstFanRotation = 45;
    public float dunkSecondFanRotation = 69;
    public float dunkThirdRotation = 90;

    /// <summary>
    /// False while a timed toggle runs on that side. The normal and spicy coroutines share these
    /// flags, so only one timed toggle runs per side, and presses in between call AddFanPower
    /// instead.
    /// </summary>
    private bool canToggleFanL = true;
    private bool canToggleFanR = true;

    /// <summary>
    /// SpicyBubble reaches the controller through this static.
    /// </summary>
    [Space] public static PlayersController Instance;

    /// <summary>
    /// True selects HandleChargedJump for both players each frame; false selects HandleDynamicJump.
    /// </summary>
    [Space] public bool SaltoCaricato;

    [Header("Player L")] //riguarda il player di sinistra
    public KeyCode pL_goRight;

    public KeyCode pL_goLeft;
    public KeyCode pL_JumpButton;

    private bool isJumpingL;

    private bool isLStunned;
    /// <summary>
    /// Counts overlapping stuns; isLStunned stays true until every running stun coroutine has
    /// ended.
    /// </summary>
    private int stunCountL;
    public GameObject stunBubbleL;

    [Space] private CollisionDetector collisionL;
    public GameObject PlayerL;
    /// <summary>
    /// Needs at least three entries, since ToggleDunkFanRotations indexes 0 to 2, and each entry
    /// needs a Fan component in its children.
    /// </summary>
    public List<GameObject> PlayerLFans;
    private Rigidbody2D _rbLeft;
    private float jumpHoldTimeL;

    private AudioSource _fanAudioSourceL;
    private AudioSource _moveAudioSourceL;

    [Header("Player R")] //riguarda il player di destra
    public KeyCode pR_goRight;

    public KeyCode pR_goLeft;
    public KeyCode pR_JumpButton;
    public bool isJumpingR;

    private bool isRStunned;
    private int stunCountR;
    public GameObject stunBubbleR;

    private CollisionDetector collisionR;
    public GameObject PlayerR;
    public List<GameObject> PlayerRFans;
    private Rigidbody2D _rbRight;
    private float jumpHoldTimeR;

    private AudioSource _fanAudioSourceR;
    private AudioSource _moveAudioSourceR;

    private int moveInputR;
    private int moveInputL;

    //specially boosted fan
    private bool spicyBubbleL;
    private bool spicyBubbleR;
    private bool micheleBolleL;
    private bool micheleBolleR;

    [Header("Animation Scripts")]
    public PlayerAnimManager animManagerR;
    public PlayerAnimManager animManagerL;
    /// <summary>
    /// Seconds a fan group stays toggled when a spicy bubble triggers it.
    /// </summary>
    public float spicyBubbleTimer;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // PlayerL and PlayerR must each carry a Rigidbody2D and a CollisionDetector.
        _rbLeft = PlayerL.GetComponent<Rigidbody2D>();
        _rbRight = PlayerR.GetComponent<Rigidbody2D>();

        collisionL = PlayerL.GetComponent<CollisionDetector>();
        collisionR = PlayerR.GetComponent<CollisionDetector>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Each fan's ToggleActive runs once here, and later timed toggles flip from this state and
        // back.
        ToggleFan(PlayerLFans);
        ToggleFan(PlayerRFans);
    }

    /// <summary>
    /// Only sets a flag; the next Update starts the fan coroutine and clears it.
    /// </summary>
    public void SpicyBubbleR()
    {
        spicyBubbleR = true;
    }

    public void SpicyBubbleL()
    {
        spicyBubbleL = true;
    }

    void Update()
    {
        if (!isLStunned)
        {
            // Reset every frame so releasing both keys stops the player. pL_goRight is checked
            // after pL_goLeft, so holding both moves right.
            moveInputL = 0;
            if (SaltoCaricato)
                HandleChargedJump(pL_JumpButton, ref jumpHoldTimeL, _rbLeft, collisionL, PlayerLFans);
            else
                HandleDynamicJump(pL_JumpButton, ref isJumpingL, ref jumpHoldTimeL, _rbLeft, collisionL, PlayerLFans);
            if (Input.GetKey(pL_goLeft))
            {
                moveInputL = -1;
            }

            if (Input.GetKey(pL_goRight))
            {
                moveInputL = 1;
            }

            // The left player's fan key is KeyCode.S itself, not a configurable binding.
            if (Input.GetKeyDown(KeyCode.S))
            {
                StartCoroutine(ToggleFanCoroutine(PlayerLFans));
            }

            // Only x is driven by input; the current vertical velocity is kept, so walking does
            // not cancel a jump.
            _rbLeft.velocity = new Vector3(moveInputL * moveSpeed, _rbLeft.velocity.y, 0);
        }

        // Placed outside the stun check, so a spicy effect fires even while this player is
        // stunned.
        if (spicyBubbleL)
        {
            StartCoroutine(ToggleFanSpicyCoroutine(PlayerLFans));
            spicyBubbleL = false;
        }

        if (!isRStunned)
        {
            moveInputR = 0;
            if (SaltoCaricato)
                HandleChargedJump(pR_JumpButton, ref jumpHoldTimeR, _rbRight, collisionR, PlayerRFans);
            else
                HandleDynamicJump(pR_JumpButton, ref isJumpingR, ref jumpHoldTimeR, _rbRight, collisionR, PlayerRFans);

            if (Input.GetKey(pR_goLeft))
            {
                moveInputR = -1;
            }

            // pR_goRight is checked last, so it wins when both keys are held.
            if (Input.GetKey(pR_goRight))
            {
                moveInputR = 1;
            }

            // The right player's fan key is KeyCode.DownArrow itself, not a configurable binding.
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                StartCoroutine(ToggleFanCoroutine(PlayerRFans));
            }

            // Keeps vertical velocity for the same reason as the left player.
            _rbRight.velocity = new Vector3(moveInputR * moveSpeed, _rbRight.velocity.y, 0);
        }

        if (spicyBubbleR)
        {
            StartCoroutine(ToggleFanSpicyCoroutine(PlayerRFans));
            spicyBubbleR = false;
        }
    }

    /// <summary>
    /// Runs the dynamic jump for both players in one call; Update calls HandleDynamicJump per side
    /// itself.
    /// </summary>
    void DynamicJump()
    {
        HandleDynamicJump(pL_JumpButton, ref isJumpingL, ref jumpHoldTimeL, _rbLeft, collisionL,
            PlayerLFans); //left player
        HandleDynamicJump(pR_JumpButton, ref isJumpingR, ref jumpHoldTimeR, _rbRight, collisionR,
            PlayerRFans); //right player
    }

    /// <summary>
    /// Runs the charged jump for both players in one call; Update calls HandleChargedJump per side
    /// itself.
    /// </summary>
    private void ChargedJump()
    {
        HandleChargedJump(pL_JumpButton, ref jumpHoldTimeL, _rbLeft, collisionL, PlayerLFans);
        HandleChargedJump(pR_JumpButton, ref jumpHoldTimeR, _rbRight, collisionR, PlayerRFans);
    }

    /// <summary>
    /// Returns the detector's istouchGrass flag unchanged.
    /// </summary>
    bool CheckGround(CollisionDetector collision)
    {
        if (collision.istouchGrass)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hold time grows while the key is down, even in the air, and is clamped to 0 to 1 s. On
    /// release, a grounded player gets an impulse of Lerp(minJumpForce, maxJumpForce, holdTime).
    /// With min 5, max 15 and a 0.4 s hold the impulse is 9. Releasing in the air resets the hold
    /// time without jumping.
    /// </summary>
    private void HandleChargedJump(KeyCode jumpKey, ref float jumpHoldTime, Rigidbody2D rb,
        CollisionDetector collision, List<GameObject> fans)
    {
        // Aumenta la durata del salto mentre si tiene premuto
        if (Input.GetKey(jumpKey))
        {
            jumpHoldTime += Time.deltaTime;
            jumpHoldTime = Mathf.Clamp(jumpHoldTime, 0f,
                1f); // Limita il tempo di salto a 1 secondo per evitare salti eccessivi
        }

        // Quando viene rilasciato il tasto, applica la forza di salto
        if (Input.GetKeyUp(jumpKey))
        {
            if (CheckGround(collision))
            {
                float currentJumpForce = Mathf.Lerp(minJumpForce, maxJumpForce, jumpHoldTime);
                rb.AddForce(new Vector3(0, currentJumpForce, 0), ForceMode2D.Impulse);
                ToggleDunkFanRotations(true, fans);
                print(String.Format("Sto saltando con forza: {0}", currentJumpForce));
            }

            jumpHoldTime = 0f; // Resetta la durata del salto
        }
    }

    /// <summary>
    /// The first press on the ground sets vertical velocity directly to minJumpForce. While the key
    /// stays held, velocity becomes minJumpForce plus Lerp(0, max - min, holdTime). With min 5 and
    /// max 15, after 0.5 s that is 5 + 5 = 10. Lerp clamps its t to 1, so from 1 s on the velocity
    /// holds at maxJumpForce. The boost ends at maxJumpTime or on release.
    /// </summary>
    private void HandleDynamicJump(KeyCode jumpKey, ref bool isJumping, ref float jumpHoldTime, Rigidbody2D rb,
        CollisionDetector collision, List<GameObject> fans)
    {
        // Inizio del salto
        if (Input.GetKeyDown(jumpKey) && CheckGround(collision))
        {
            isJumping = true;
            jumpHoldTime = 0f;
            rb.
                velocity = new Vector2(rb.velocity.x, minJumpForce); // Salto iniziale con forza ridotta
            ToggleDunkFanRotations(true, fans);
            print("Inizio salto");
        }

        // Stai tenendo premuto il tasto
        if (Input.GetKey(jumpKey) & isJumping)
        {
            jumpHoldTime += Time.deltaTime;
            float currentJumpForce = Mathf.Lerp(0f, maxJumpForce - minJumpForce,
                jumpHoldTime); // Interpola la forza di salto
            rb.velocity =
                new Vector2(rb.velocity.x, minJumpForce + currentJumpForce); // Aggiungi la forza dinamica al salto
            print(String.Format("Sto caricando il salto: {0}", currentJumpForce));

            // Once maxJumpTime is reached, later frames of holding no longer touch velocity, and
            // gravity takes over.
            if (jumpHoldTime >= maxJumpTime)
            {
                // Interrompe il salto quando si raggiunge il limite massimo
                isJumping = false;
            }
        }

        // Fine del salto
        if (Input.GetKeyUp(jumpKey) & isJumping)
        {
            isJumping = false;
            print("Fine salto");
        }
    }

    /// <summary>
    /// Any detector other than collisionL is treated as the right player.
    /// </summary>
    public void PlayerHasLanded(CollisionDetector collision)
    {
        if (collision == collisionL)
        {
            ToggleDunkFanRotations(false, PlayerLFans);
            animManagerL.OnLanding();
        }
        else
        {
            ToggleDunkFanRotations(false, PlayerRFans);
            animManagerR.OnLanding();
        }
        
    }

    /// <summary>
    /// Picks the side by list reference; a list that is neither side's is left unchanged.
    /// </summary>
    void ToggleDunkFanRotations(bool activeDunkRotations, List<GameObject> fans)
    {
        if (fans == PlayerLFans)
        {
            if (activeDunkRotations)
            {
                fans[0].transform.rotation = Quaternion.Euler(0, 0, -dunkFirstFanRotation);
                fans[1].transform.rotation = Quaternion.Euler(0, 0, -dunkSecondFanRotation);
                fans[2].transform.rotation = Quaternion.Euler(0, 0, -dunkThirdRotation);
            }
            else
            {
                fans[0].transform.rotation = Quaternion.Euler(0, 0, firstFanRotation);
                fans[1].transform.rotation = Quaternion.Euler(0, 0, secondFanRotation);
                fans[2].transform.rotation = Quaternion.Euler(0, 0, thirdFanRotation);
            }
        }

        if (fans == PlayerRFans)
        {
            if (activeDunkRotations)
            {
                fans[0].transform.rotation = Quaternion.Euler(0, 0, dunkFirstFanRotation);
                fans[1].transform.rotation = Quaternion.Euler(0, 0, dunkSecondFanRotation);
                fans[2].transform.rotation = Quaternion.Euler(0, 0, dunkThirdRotation);
            }
            else
            {
                fans[0].transform.rotation = Quaternion.Euler(0, 0, firstFanRotation);
                fans[1].transform.rotation = Quaternion.Euler(0, 0, secondFanRotation);
                fans[2].transform.rotation = Quaternion.Euler(0, 0, thirdFanRotation);
            }
        }
    }


    void ToggleFan(List<GameObject> fans)
    {
        foreach (var fan in fans)
        {
            fan.GetComponentInChildren<Fan>().ToggleActive();
        }
    }

    void AddFanPower(List<GameObject> fans)
    {
        foreach (var fan in fans)
        {
            fan.GetComponentInChildren<Fan>().AddFanPower();
        }
    }

    public void MoveRandomly(bool playerRight)
    {
        StartCoroutine(MoveRandomlyCoroutine(playerRight, GameManager.Instance.michaelTime));
    }

    /// <summary>
    /// Every frame for timer seconds of scaled time, the player's x velocity is set to plus or
    /// minus moveSpeed, with y kept. Coroutines resume after Update, so this value overrides the
    /// player's own input for that frame.
    /// </summary>
    public IEnumerator MoveRandomlyCoroutine(bool playerRight, float timer)
    {
        int randomDir = Random.Range(0, 2) == 0 ? -1 : 1;
        int changes = Random.Range(8, 12);
        
        for (int i = 0; i < changes; i++)
        {
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                // Integer range 0 to 99, so the direction flips with 10% chance per frame, about
                // six times a second at 60 fps.
                if (Random.Range(0, 100) < 10)
                {
                    randomDir = randomDir == 1 ? -1 : 1;
                }

                if (playerRight)
                {
                    _rbRight.velocity = new Vector3(randomDir * moveSpeed, _rbRight.velocity.y, 0);
                }
                else
                {
                    _rbLeft.velocity = new Vector3(randomDir * moveSpeed, _rbLeft.velocity.y, 0);
                }

                yield return null;
            }
        }
    }

    //special cases
    IEnumerator ToggleFanCoroutine(List<GameObject> fans)
    {
        // The first press toggles the fans, waits toggleFanTimer of scaled time, and toggles them
        // back. Presses during the wait go to AddFanPower instead.
        if (fans == PlayerLFans)
        {
            if (canToggleFanL)
            {
                canToggleFanL = false;
                ToggleFan(fans);
                yield return new WaitForSeconds(toggleFanTimer);
                ToggleFan(fans);

                canToggleFanL = true;
            }
            else
            {
                AddFanPower(fans);
            }
        }
        else
        {
            if (canToggleFanR)
            {
                canToggleFanR = false;
                ToggleFan(fans);
                yield return new WaitForSeconds(toggleFanTimer);
                ToggleFan(fans);

                canToggleFanR = true;
            }
            else
            {
                AddFanPower(fans);
            }
        }
    }
    
    /// <summary>
    /// Same as ToggleFanCoroutine but timed by spicyBubbleTimer. Because the lockout flags are
    /// shared, a spicy bubble during a normal toggle only adds fan power.
    /// </summary>
    IEnumerator ToggleFanSpicyCoroutine(List<GameObject> fans)
    {
        if (fans == PlayerLFans)
        {
            if (canToggleFanL)
            {
                canToggleFanL = false;
                ToggleFan(fans);
                yield return new WaitForSeconds(spicyBubbleTimer);
                ToggleFan(fans);

                canToggleFanL = true;
            }
            else
            {
                AddFanPower(fans);
            }
        }
        else
        {
            if (canToggleFanR)
            {
                canToggleFanR = false;
                ToggleFan(fans);
                yield return new WaitForSeconds(spicyBubbleTimer);
                ToggleFan(fans);

                canToggleFanR = true;
            }
            else
            {
                AddFanPower(fans);
            }
        }
    }

    public void StunPlayer(bool stunPlayerLeft, float stunTime)
    {
        StartCoroutine(StunPlayerCoroutine(stunPlayerLeft, stunTime));
    }

    /// <summary>
    /// Passed to every Flicker along with the stun duration.
    /// </summary>
    public float flickerIntensity = 1f;

    /// <summary>
    /// Each call adds one to the side's count and undoes it after stunTime. Example: a 1 s stun at
    /// t=0 and another at t=0.5 make the count 2. At t=1 the count is 1 and the player stays
    /// stunned; at t=1.5 it is 0 and the player is released.
    /// </summary>
    private IEnumerator StunPlayerCoroutine(bool stunPlayerLeft, float stunTime)
    {
        // Blocca il movimento e fai lampeggiare il path
        if (stunPlayerLeft)
        {
            isLStunned = true;
            stunCountL++;
            stunBubbleL.SetActive(true);

            // Zeroes both axes, cutting off any jump in progress; afterwards only physics moves
            // the body until input resumes.
            _rbLeft.velocity = new Vector3(0, 0, 0);
            // Ottieni tutti i componenti Flicker nel player per lo stun
            Flicker[] flickers = PlayerL.GetComponentsInChildren<Flicker>();

            // Avvia l'effetto stunnedEffect su ciascun flickerable trovato
            foreach (var flicker in flickers)
            {
                if (flicker != null)
                {
                    flicker.StartStunnedEffect(stunTime, flickerIntensity);
                }
            }
        }
        else
        {
            isRStunned = true;
            stunCountR++;
            stunBubbleR.SetActive(true);
            _rbRight.velocity = new Vector3(0, 0, 0);
            Flicker[] flickers = PlayerR.GetComponentsInChildren<Flicker>();

            foreach (var flicker in flickers)
            {
                if (flicker != null)
                {
                    flicker.StartStunnedEffect(stunTime, flickerIntensity);
                }
            }
        }

        // Blocca per "duration" secondi
        yield return new WaitForSeconds(stunTime);

        // Sblocca il movimento quando finisce l'ultimo stun in corso
        if (stunPlayerLeft)
        {
            // Pre-decrement, then compare: the flag and the bubble stay on while any other stun is
            // still counted.
            isLStunned = --stunCountL > 0;
            stunBubbleL.SetActive(isLStunned);
        }
        else
        {
            isRStunned = --stunCountR > 0;
            stunBubbleR.SetActive(isRStunned);
        }
    }
}

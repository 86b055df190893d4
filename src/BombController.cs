/*
 * Counts a bomb down above its current owner; when the count reaches zero it explodes, kills the
 * owner's cat and plays the bomb sound, then either stops for good if the game is over or hides
 * itself for a cooldown. When the cooldown runs out, the bomb moves to a random living player and
 * starts counting again. Update drives both countdowns, choosing between them with the run and
 * reset flags. Reset is what starts a countdown: it copies timer into the working value and sets
 * run.
 */
using UnityEngine;
using UnityEngine.UI;

public class BombController : MonoBehaviour {
    [SerializeField] public float timer;
    [SerializeField] private float resetTimer;

    /// <summary>
    /// Working countdowns; timer and resetTimer hold the start values that Reset and Cooldown copy
    /// in.
    /// </summary>
    [SerializeField] [ReadOnly] private float timer_;
    [SerializeField] [ReadOnly] private float resetTimer_;

    /// <summary>
    /// Reset sets run and clears reset, and Cooldown sets reset and clears run through Pause, so
    /// only one countdown branch in Update is active at a time.
    /// </summary>
    [SerializeField] [ReadOnly] private bool run;
    [SerializeField] [ReadOnly] private bool reset;

    [SerializeField] private Transform owner;
    [SerializeField] private Text bombText;
    [SerializeField] [ReadOnly] private Animator bombAnimator;
    private ParticleSystem detonationEffect;

    public Transform Owner {
        get { return owner; }
    }

    private void Awake() {
        bombAnimator = GetComponent<Animator>();
        bombText = GetComponentInChildren<Text>();
        // Needs a child named BombExplosion with a ParticleSystem, or this line throws.
        detonationEffect = transform.Find("BombExplosion").GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    private void Update() {
        if (run && !reset) {
            timer_ -= Time.deltaTime;
            if (timer_ <= 0)
                Detonate();
        }

        if (reset && !run) {
            resetTimer_ -= Time.deltaTime;
            if (resetTimer_ <= 0) {
                TransferToRandom();
                Reset();
            }
        }

        // Once five seconds or less remain, bounce stays on until Reset clears it.
        if (timer_ <= 5) {
            bombAnimator.SetBool("bounce", true);
        }

        // Rounded to the nearest whole second, so 4.6 shows as 5.
        bombText.text = Mathf.RoundToInt(timer_).ToString();

        if (owner != null && run) {
            // Keeps the bomb a fixed height above its owner only while counting.
            transform.position = owner.position + Vector3.up * 0.373859f;
        }
    }

    private void Detonate() {
        // Checked before the owner's cat is killed further down.
        bool endGame = GameStart.Instance.CheckGameOver();

        run = false;
        // Snaps to the owner so the explosion plays at their position.
        transform.position = owner.position;
        detonationEffect.Play();

        Debug.Log("A");

        // On game over the bomb is hidden and left stopped; otherwise Cooldown starts the
        // countdown whose end in Update hands the bomb to a random living player.
        if (endGame) {
            ToggleGraphics(false);
            Pause();
        }
        else {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(5, 6, 0.2f, 0.5f);
            Cooldown();
        }

        CatController cat = owner.GetComponent<CatController>();
        cat.Appearance.Kill(true);
        SoundManager.Instance.Play(SoundManager.SoundType.Bomb);
    }

    /// <summary>
    /// Waits resetTimer seconds, then makes the same transfer and restart as the cooldown branch of
    /// Update.
    /// </summary>
    private System.Collections.IEnumerator WaitToTransferBomb() {
        yield return new WaitForSeconds(resetTimer);
        TransferToRandom();
        Reset();
    }

    

    /// <summary>
    /// Linear remap, for example 5 in 0 to 10 mapped to 0 to 1 gives 0.5.
    /// </summary>
    public float GetValueInRange(float value, float myMinRange, float myMaxRange, float newMinRange, float newMaxRange) {
        return ((value - myMinRange) * (newMaxRange - newMinRange))
               / (myMaxRange - myMinRange) + newMinRange;
    }

    /// <summary>
    /// Changes only the owner and leaves the countdown running.
    /// </summary>
    public void Transfer(Transform newOwner) {
        owner = newOwner;
    }

    public void TransferToRandom() {
        owner = GameStart.Instance.GetAliveRandomPlayer().transform;
    }

    public void Reset() {
        timer_ = timer;
        bombAnimator.SetBool("bounce", false);
        ToggleGraphics(true);
        run = true;
        reset = false;
    }

    public void Cooldown() {
        resetTimer_ = resetTimer;
        reset = true;
        ToggleGraphics(false);
        Pause();
    }

    public void Pause() {
        run = false;
    }

    /// <summary>
    /// Hides or shows the sprite and the first Canvas found on this object or its children, which
    /// holds the countdown text.
    /// </summary>
    public void ToggleGraphics(bool toggle) {
        GetComponent<SpriteRenderer>().enabled = toggle;
        GetComponentInChildren<Canvas>().enabled = toggle;
    }
}

using UnityEngine;

/// <summary>
/// Shows a cat while it is in the round and hides it once it is out.
/// </summary>
public class CatAppearance : MonoBehaviour {
    public bool IsDead { get; private set; }

    /// <summary>
    /// True takes the cat out of the round, false brings it back.
    /// </summary>
    public void Kill(bool kill) {
        IsDead = kill;
        GetComponent<SpriteRenderer>().enabled = !kill;
        if (kill)
            GameStart.Instance.PlayerKilled(GetComponent<CatController>().Id);
    }
}

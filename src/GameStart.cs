using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the round, one cat per controller, and knows which cats are still in it.
/// </summary>
public class GameStart : MonoBehaviour {
    public static GameStart Instance { get; private set; }

    public event System.Action<int> OnPlayerKill;
    public event System.Action<int> OnRestart;

    [SerializeField] private CatController[] players;
    [SerializeField] private BombController bomb;
    [SerializeField] private PortraitPanel portraitPanel;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        portraitPanel.Init();
        Restart();
    }

    public void Restart() {
        int count = GameManager.Instance.ControllerCount;
        foreach (CatController player in players)
            player.Appearance.Kill(player.Id >= count);
        OnRestart?.Invoke(count);
        bomb.TransferToRandom();
        bomb.Reset();
    }

    public void PlayerKilled(int id) {
        OnPlayerKill?.Invoke(id);
    }

    /// <summary>
    /// Asked before the holder dies: two alive means the coming kill leaves one.
    /// </summary>
    public bool CheckGameOver() {
        return AlivePlayers().Length <= 2;
    }

    public CatController GetAliveRandomPlayer() {
        CatController[] alive = AlivePlayers();
        return alive[Random.Range(0, alive.Length)];
    }

    private CatController[] AlivePlayers() {
        return players.Where(p => !p.Appearance.IsDead).ToArray();
    }
}

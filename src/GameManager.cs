using UnityEngine;

/// <summary>
/// Knows how many controllers joined, one cat each.
/// </summary>
public class GameManager : MonoBehaviour {
    public static GameManager Instance { get; private set; }

    [SerializeField] private int controllerCount;

    public int ControllerCount {
        get { return controllerCount; }
    }

    private void Awake() {
        Instance = this;
    }
}

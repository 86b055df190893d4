/*
 * Shows four player portraits, lit for players with a connected controller and dark for the rest,
 * and darkens a player's portrait when that player is killed. Init subscribes to the GameStart
 * events and sets the starting state; OnDisable unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortraitPanel : MonoBehaviour {
    [SerializeField] private Sprite[] portraitsOn;
    [SerializeField] private Sprite[] portraitsOff;

    [SerializeField] private Image[] portraitsPlace;

    public void Init() {
        GameStart.Instance.OnPlayerKill += OnPlayerKill;
        GameStart.Instance.OnRestart += Reset;

        Reset(GameManager.Instance.ControllerCount);
    }

    private void OnDisable() {
        GameStart.Instance.OnPlayerKill -= OnPlayerKill;
        GameStart.Instance.OnRestart -= Reset;
    }

    private void Reset(int count) {
        // Always fills four slots, so all three arrays need at least four entries.
        for (int i = 0; i < 4; i++) {
            if (i < count)
                portraitsPlace[i].sprite = portraitsOn[i];
            else
                portraitsPlace[i].sprite = portraitsOff[i];
        }
    }

    private void OnPlayerKill(int id) {
        // The player id is used directly as the slot index.
        portraitsPlace[id].sprite = portraitsOff[id];
    }
}

using UnityEngine;

/// <summary>
/// One player's cat; id is its slot, 0 to 3.
/// </summary>
public class CatController : MonoBehaviour {
    [SerializeField] private int id;

    public int Id {
        get { return id; }
    }

    public CatAppearance Appearance {
        get { return GetComponent<CatAppearance>(); }
    }
}

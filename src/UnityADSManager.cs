using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Keeps the first instance in the static field; any later instance leaves it unchanged.
/// </summary>
public class UnityADSManager : MonoBehaviour
{
    public static UnityADSManager instance;

    [SerializeField] bool testMode;
    [SerializeField] string gameId = "YOUR_GAME_ID";
    [SerializeField] string placementId = "Banner";
    // Start is called before the first frame update
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ShowAdvertisement()
    {
        Advertisement.Initialize(gameId, testMode);
        Advertisement.Show(placementId);
    }
}

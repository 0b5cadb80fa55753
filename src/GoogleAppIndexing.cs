/*
 * Keeps one instance that survives scene loads, but only for the External Android build, and
 * destroys the object otherwise. Start then runs the indexing setup and start steps in that order.
 */
using UnityEngine;

public class GoogleAppIndexing : MonoBehaviour
{
    #region Singleton

    private static GoogleAppIndexing _instance = null;

    // Called when the instance is being loaded.
    void Awake()
    {
        if (SWProjectSettings.androidVersion == AndroidVersion.External)
        {
            // This is called before the duplicate check, so a redundant copy is also marked
            // persistent before it is destroyed.
            DontDestroyOnLoad(this);

            if (_instance == null)
            {
                _instance = this;
            }
            else if (this != _instance)
            {
                Debug.LogWarning("Destroying redundant cloud manager!");
                Destroy(this.gameObject);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    #endregion

    // Use this for initialization.
    void Start()
    {
        this.InitGoogleIndexing();
        this.StartGoogleIndexing();
    }

    void OnDestroy()
    {
    }

    public void InitGoogleIndexing()
    {
        string androidDataPath = "/play.google.com/store/apps/details?id=";
    }

    public void StartGoogleIndexing()
    {
    }

    public void StopGoogleIndexing()
    {
    }
}

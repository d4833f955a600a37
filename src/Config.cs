/*
 * Exposes one scene object's version and update address through static properties that read
 * whichever instance last ran Awake, so they throw a null reference before any has.
 */
using UnityEngine;

public class Config : MonoBehaviour
{
    public static Config _instance;

    public string configVersion = "1.4.3";
    private string _updateUrl = "http://www.toyvendor.example/app-install/update.php";

    public static Config instance
    {
        get
        {
            return _instance;
        }
    }

    public static string version
    {
        get
        {
            return instance.configVersion;
        }
    }
    public static string updateUrl
    {
        get
        {
            return instance._updateUrl;
        }
    }

    void Awake()
    {
        // A later copy overwrites this, so the newest wins.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

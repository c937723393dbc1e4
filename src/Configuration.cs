using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Game;

public class Configuration : MonoBehaviour
{
    public Config config;
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Reloads on every enable; a missing file throws here, because there is no existence check.
    /// </summary>
    void OnEnable()
    {
        LoadJson();
    }

    void OnDisable()
    {

    }

    public void LoadJson()
    {
        // The file is read from persistentDataPath, not from the build, so it must already be
        // present on the device.
        using (StreamReader r = new StreamReader(Application.persistentDataPath + "/Configuration/app.json"))
        {
            string json = r.ReadToEnd();
            config = Config.FromJson(json);
        }
        // The REST client on this object talks to the configured service.
        RestClient restClient = GetComponent<RestClient>();
        restClient.apiUrl = config.api_url;
        restClient.apiToken = config.api_key;
    }

    // Update is called once per frame
    void Update()
    {
    }
}

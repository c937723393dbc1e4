/*
 * Holds the app settings read from JSON; JsonUtility fills fields by matching names, so a key
 * missing from the JSON leaves its field null.
 */
using UnityEngine;

namespace Assets.Scripts.Game
{

    [System.Serializable]
    public class Config
    {
        public string product;
        public string version;
        public string lang;
        public string api_url;
        public string api_key;

        public static Config FromJson(string json)
        {
            return JsonUtility.FromJson<Config>(json);
        }
    }
}

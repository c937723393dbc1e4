using System;

namespace Assets.Scripts.Api.Request
{
    /// <summary>
    /// One named value of the player's app data, such as "current_level".
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public string name;
        public string value;
    }
}

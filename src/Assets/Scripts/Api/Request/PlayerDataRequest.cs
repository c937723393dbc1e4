using System;

namespace Assets.Scripts.Api.Request
{
    /// <summary>
    /// Body that sets one value of the player's app data.
    /// </summary>
    [Serializable]
    public class PlayerDataRequest : PlayerData
    {
    }
}

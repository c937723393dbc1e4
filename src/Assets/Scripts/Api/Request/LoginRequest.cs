using System;
using System.Collections.Generic;

namespace Assets.Scripts.Api.Request
{
    /// <summary>
    /// Body sent when logging in; like registration, it carries the local progress along.
    /// </summary>
    [Serializable]
    public class LoginRequest
    {
        public string login;
        public string password;
        public List<PlayerData> app_data;
        public List<ScoreRequest> scores;
    }
}

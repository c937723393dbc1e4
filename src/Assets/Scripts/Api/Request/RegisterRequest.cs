/*
 * Serializable registration body; JsonUtility writes each public field under its own name, so the
 * field names are the JSON keys.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Api.Request
{
    [Serializable]
    public class RegisterRequest
    {
        public string username;
        public string email;
        public string uid;
        public string password;
        public List<PlayerData> app_data;
        public List<ScoreRequest> scores;
    }
}

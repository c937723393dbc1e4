/*
 * Keeps the login session in PlayerPrefs. SaveSession stores the token, username and email under
 * fixed keys, the getters read them back, and LoggedIn reports whether a token is stored.
 * PlayerPrefs.GetString returns an empty string for a missing key, so a getter gives "" rather
 * than null when nothing was saved.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Api.Request;
using System;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class AuthManager
    {

        public void SaveToken(string token)
        {
            PlayerPrefs.SetString("session_token", token);
        }

        public String GetSessionToken()
        {
            return PlayerPrefs.GetString("session_token");
        }

        public bool LoggedIn()
        {            
            return HasSessionSaved();
        }

        public void SaveSession(string token, User user)
        {
            SaveToken(token);
            PlayerPrefs.SetString("session_username", user.username);
            PlayerPrefs.SetString("session_email", user.email);
        }

        public string GetUsername()
        {
            return PlayerPrefs.GetString("session_username");
        }

        public string GetEmail()
        {
            return PlayerPrefs.GetString("session_email");
        }

        private string SavedSession()
        {
            if (PlayerPrefs.HasKey("session_token"))
            {
                return PlayerPrefs.GetString("session_token");
            }
            return string.Empty;
        }

        private bool HasSessionSaved()
        {            
            var token = SavedSession();
            // A stored token of zero or one characters counts as no session, so LoggedIn returns
            // false for it.
            return token.Length > 1;
        }

        public void Logout()
        {
            // DeleteAll clears every PlayerPrefs key the app has, not only the three session keys.
            PlayerPrefs.DeleteAll();
        }

    }
}

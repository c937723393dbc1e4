using Assets.Scripts.Api.Request;
using System.Collections.Generic;

namespace Assets.Scripts.Api
{
    /// <summary>
    /// Generic wrapper around a service reply: status and message, plus a typed payload in data.
    /// </summary>
    [System.Serializable]
    public class Response<T> : IResponse
    {
        public string status;
        public string message;
        public T data;

        /// <summary>
        /// Produces a log-friendly string such as "[error]Invalid token" from status and message.
        /// </summary>
        public string toString()
        {
            return "[" + status + "]" + message;
        }
    }

    /// <summary>
    /// Reply to a password reset request; only the token field is read from the JSON.
    /// </summary>
    [System.Serializable]
    public class ResetPasswordResponse : IResponse
    {
        public string token;
    }

    [System.Serializable]
    public class SyncScoreResponse : IResponse
    {

    }


    /// <summary>
    /// Account as returned by the service; app_data and scores are the inputs that DoSyncData uses
    /// to rebuild local progress.
    /// </summary>
    [System.Serializable]
    public class User
    {
        public int id;
        public string first_name;
        public string last_name;
        public string username;
        public string email;
        public string uid;
        public string date_created;
        public string date_modified;
        public List<PlayerData> app_data;
        public List<ScoreRequest> scores;
    }

    /// <summary>
    /// Marks the payloads that the service returns.
    /// </summary>
    public interface IResponse
    {
    }

    /// <summary>
    /// Reply to login and registration: the session token and the account.
    /// </summary>
    [System.Serializable]
    public class LoginResponse : IResponse
    {
        public string token;
        public User user;
    }

    [System.Serializable]
    public class LogoutResponse : IResponse
    {
    }

    [System.Serializable]
    public class AddScoreResponse : IResponse
    {
    }

    /// <summary>
    /// The rank list, highest points first.
    /// </summary>
    [System.Serializable]
    public class RankScoreResponse : IResponse
    {
        public List<RankScore> scores;
    }

    /// <summary>
    /// A row of the rank list; Game/Score has only properties, which JsonUtility can't fill.
    /// </summary>
    [System.Serializable]
    public class RankScore
    {
        public string uid;
        public string username;
        public int points;
    }
}

/*
 * Sends JSON requests to a REST API and hands each parsed reply back through callbacks. Each
 * public method builds a body, either with JsonUtility or by joining strings, then picks an HTTP
 * verb and an endpoint and starts the DoRequest coroutine. DoRequest adds the app-token header
 * and, when there is one, the user-token header. It waits for the response, parses it into
 * Response<T> and calls either the success callback or the error callback. apiUrl and apiToken are
 * the only state shared by all calls. The score and player-data methods pass empty callbacks, so
 * their results are dropped.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Api.Request;
using Assets.Scripts.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Experimental.Networking;

namespace Assets.Scripts
{
    /// <summary>
    /// Requests run as coroutines on this component, so deactivating its GameObject or destroying
    /// it stops pending requests, and their callbacks never run.
    /// </summary>
    public class RestClient: MonoBehaviour
    {
        /// <summary>
        /// Base address with no trailing slash, because BuildUrl adds one before the endpoint.
        /// </summary>
        public string apiUrl;
        /// <summary>
        /// Sent on every request as the app-token header, whatever the endpoint.
        /// </summary>
        public string apiToken;

        private string BuildUrl(string endpoint)
        {
            // For example, apiUrl "api" and endpoint "score/list" give "api/score/list".
            return $"{apiUrl}/{endpoint}";
        }

        // Request the score rank list
        public void RankListRequest(Action<bool, Response<RankScoreResponse>> success, Action<bool, Error> error)
        {
            // The token and body are empty, so DoRequest adds no user-token header and uploads no
            // body.
            string token = string.Empty;
            string json = string.Empty;
            StartCoroutine(DoRequest<RankScoreResponse>("GET", "score/list", token, json, success, error));
        }

        // Invalidate user token
        public void LogoutRequest(string token, Action<bool, Response<LogoutResponse>> success, Action<bool, Error> error)
        {
            // The body is built by joining strings around the token, and the same token is also
            // sent as the user-token header.
            var json = "{\"token\":\"" + token + "\"}";
            StartCoroutine(DoRequest<LogoutResponse>("POST", "user/logout", token, json, success, error));
        }

        // Login an user
        public void LoginRequest(string username, string password, int level, List<ScoreRequest> scores, Action<bool, Response<LoginResponse>> success, Action<bool, Error> error)
        {
            string token = string.Empty;
            var request = new LoginRequest()
            {
                login = username,
                password = password,
                app_data = new List<PlayerData>(),
                scores = scores
            };
            // The level is stored as a string under the name "current_level" in app_data, next to
            // the caller's local scores.
            request.app_data.Add(new PlayerData() { name = "current_level", value = level.ToString() });
            var json = JsonUtility.ToJson(request);

            StartCoroutine(DoRequest<LoginResponse>("POST", "user/login", token, json, success, error));
        }

        // Request to reset password in a determined Application
        public void ResetPasswordRequest(string email, Action<bool, Response<LoginResponse>> success, Action<bool, Error> error)
        {
            string token = string.Empty;
            var request = new ResetPasswordRequest()
            {
                email = email
            };

            var json = JsonUtility.ToJson(request);

            // The reply to a password reset is parsed with the same LoginResponse shape as a
            // login.
            StartCoroutine(DoRequest<LoginResponse>("PUT", "user/reset-password", token, json, success, error));
        }

        // Register a new user
        public void RegisterRequest(string username, string email, string password, int level, List<ScoreRequest> scores, Action<bool, Response<LoginResponse>> success, Action<bool, Error> error)
        {
            string token = string.Empty;
            // uid is filled from SystemInfo.deviceUniqueIdentifier, so the device id is sent with
            // the new account.
            var request = new RegisterRequest()
            {
                uid = SystemInfo.deviceUniqueIdentifier,
                username = username,
                email = email,
                password = password,
                app_data = new List<PlayerData>(),
                scores = scores
            };
            request.app_data.Add(new PlayerData() { name = "current_level", value = level.ToString() });

            var json = JsonUtility.ToJson(request);

            StartCoroutine(DoRequest<LoginResponse>("POST", "user", token, json, success, error));
        }

        /// <summary>
        /// Add a new score for a determined user
        /// </summary>
        public void AddScore(string userToken, int level, Game.LevelSolvedArgs solved, int points)
        {
            // The moves value is turned into a string for game_data, and the time comes from the
            // solved args' Seconds.
            var request = new ScoreRequest()
            {
                level = level,
                game_data = solved.Moves.ToString(),
                time = solved.Seconds,
                score = points
            };
            var json = JsonUtility.ToJson(request);

            // Both callbacks are empty, so the outcome shows only in the Debug.Log lines written
            // by DoRequest.
            Action<bool, Response<AddScoreResponse>> success = (bool ok, Response<AddScoreResponse> response) =>
            {
            };

            Action<bool, Error> error = (bool ok, Error response) =>
            {
            };

            StartCoroutine(DoRequest<AddScoreResponse>("POST", "user/score", userToken, json, success, error));
        }

        /// <summary>
        /// Add a new watched score for a scenario
        /// </summary>
        public void AddWatchedScore(string userToken, int section, int points, float seconds)
        {
            // The section goes in the level field, and game_data gets a prefix, so section 3 sends
            // "WATCHED-3" to the same endpoint that AddScore uses.
            var request = new ScoreRequest()
            {
                level = section,
                game_data = "WATCHED-" + section.ToString(),
                time = seconds,
                score = points
            };
            var json = JsonUtility.ToJson(request);

            Action<bool, Response<AddScoreResponse>> success = (bool ok, Response<AddScoreResponse> response) =>
            {
                // For the moment ignore
            };

            Action<bool, Error> error = (bool ok, Error response) =>
            {
                // For the moment ignore
            };

            StartCoroutine(DoRequest<AddScoreResponse>("POST", "user/score", userToken, json, success, error));
        }

        /// <summary>
        /// Sync all player local scores
        /// </summary>
        public void SyncScores(string userToken, PlayerState playerState)
        {
            // The Add calls below need SyncScoreRequest to supply a non-null scores list, since
            // this initializer sets nothing.
            var request = new SyncScoreRequest()
            {
            };

            foreach (var item in playerState.GetLevels())
            {
                request.scores.Add(new ScoreRequest()
                {
                    level = item.Level,
                    game_data = item.GameData.ToString(),
                    score = item.Points,
                    time = item.Seconds
                });
            }

            var json = JsonUtility.ToJson(request);

            Action<bool, Response<SyncScoreResponse>> success = (bool ok, Response<SyncScoreResponse> response) =>
            {
                // For the moment ignore
            };

            Action<bool, Error> error = (bool ok, Error response) =>
            {
                // For the moment ignore
            };

            // Uses PUT on the user/score endpoint that AddScore and AddWatchedScore POST to,
            // sending one ScoreRequest per level returned by GetLevels.
            StartCoroutine(DoRequest<SyncScoreResponse>("PUT", "user/score", userToken, json, success, error));
        }

        /// <summary>
        /// Set PlayerData for a determined user
        /// </summary>
        public void SetPlayerData(string userToken, string name, string value)
        {
            var request = new PlayerDataRequest() { name = name, value = value };
            var json = JsonUtility.ToJson(request);

            Action<bool, Response<PlayerData>> success = (bool ok, Response<PlayerData> response) =>
            {
                // For the moment ignore
            };

            Action<bool, Error> error = (bool ok, Error response) =>
            {
                // For the moment ignore
            };

            StartCoroutine(DoRequest<PlayerData>("PUT", "user/app/data", userToken, json, success, error));
        }

        /// <summary>
        /// Get user profile from API
        /// </summary>
        public void GetUser(string userToken, Action<bool, Response<User>> success, Action<bool, Error> error)
        {
            StartCoroutine(DoRequest<User>("GET", "user", userToken, string.Empty, success, error));
        }

        /// <summary>
        /// Makes a request
        /// </summary>
        private IEnumerator DoRequest<T>(string method, string endpoint, string userToken, string json, Action<bool, Response<T>> successCallback, Action<bool, Error> errorCallback)
        {
            Debug.Log($"{method}: {endpoint}");
            UnityWebRequest request;

            // Only "POST", "PUT" and "GET" are matched, and they must be upper case; any other
            // verb falls back to GET.
            switch (method)
            {
                case "POST":
                    request = UnityWebRequest.Post(BuildUrl(endpoint), json);
                    break;
                case "PUT":
                    request = UnityWebRequest.Put(BuildUrl(endpoint), json);
                    break;
                case "GET":
                    request = UnityWebRequest.Get(BuildUrl(endpoint));
                    break;
                default:
                    request = UnityWebRequest.Get(BuildUrl(endpoint));
                    break;
            }
            
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("X-quaneTec-App-Token", apiToken);

            // An empty token leaves out the user-token header, which is how the anonymous calls
            // above skip it.
            if (userToken.Length > 0)
            {
                request.SetRequestHeader("X-quaneTec-User-Token", userToken);
            }

            // Bodies longer than one character replace the factory's upload handler with raw UTF-8
            // bytes; the GET calls here pass empty strings, so they skip this block.
            if (json.Length > 1)
            {
                byte[] pData = Encoding.UTF8.GetBytes(json);
                request.uploadHandler.Dispose();
                request.uploadHandler = new UploadHandlerRaw(pData);
            }
            // Execution resumes here in a later frame, after the request has finished.
            yield return request.Send();

            try
            {
                // A Unity-level request error fills only message and code; status stays unset,
                // unlike the API-error branch.
                if (request.isError)
                {
                    Debug.Log("[" + request.responseCode + "] " + request.error);

                    var error = new Error();
                    error.message = request.error;
                    error.code = request.responseCode;
                    errorCallback(false, error);
                }
                else
                {
                    Debug.Log("[" + request.responseCode + "] " + endpoint);

                    var response = JsonUtility.FromJson<Response<T>>(request.downloadHandler.text);

                    // Only a status of exactly "OK" counts as success; any other status is copied,
                    // with the API's message, into an Error.
                    if (response.status == "OK")
                    {
                        successCallback(true, response);
                    }
                    else
                    {
                        var error = new Error();
                        error.status = response.status;
                        error.message = response.message;
                        error.code = request.responseCode;
                        errorCallback(false, error);
                    }
                }

            }
            catch (Exception e)
            {
                // Failures in parsing or in either callback land here, so a success callback that
                // throws also leads to the error callback with status "EXCEPTION".
                Debug.Log("[REST Exception] At:" + endpoint + " Trace: " + e.StackTrace);

                var error = new Error();
                error.status = "EXCEPTION";
                errorCallback(false, error);
            }
            finally
            {
                // Runs on every path, so the request is disposed whether the callbacks succeed or
                // throw.
                request.Dispose();
            }
        }
    }
}

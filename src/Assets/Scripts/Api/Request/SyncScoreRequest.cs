/*
 * Wraps the score list in an object, since JsonUtility cannot serialize a bare top-level list.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Api.Request
{
    [Serializable]
    public class SyncScoreRequest
    {
        public List<ScoreRequest> scores = new List<ScoreRequest>();
    }
}

namespace Assets.Scripts.Api
{
    /// <summary>
    /// Passed to the error callbacks: the service's status and message, or the transport error,
    /// with the HTTP code (0 when no answer came).
    /// </summary>
    [System.Serializable]
    public class Error
    {
        public string status;
        public string message;
        public long code;
    }
}

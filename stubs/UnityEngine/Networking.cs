// Stand-in for the Unity engine (not Unity itself): UnityWebRequest making real HTTP calls with
// HttpClient. isError is set only when no HTTP answer came; an error status is an answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Experimental.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };
        private readonly string url;
        private readonly string method;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public bool isError;
        public long responseCode;
        public string error;

        private UnityWebRequest(string url, string method, string body)
        {
            this.url = url;
            this.method = method;
            if (body != null)
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", null);
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri, "POST", postData);
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return new UnityWebRequest(uri, "PUT", bodyData);
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Sends the request and waits for the answer, so the operation is done when it returns.
        /// </summary>
        public AsyncOperation Send()
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                }
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                // Blocks until the answer arrives; Unity's Send returns at once and finishes the
                // request over later frames.
                using (HttpResponseMessage response = Client.Send(message))
                using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    responseCode = (long)response.StatusCode;
                    // A download handler exists only once an answer came, so it stays null when
                    // isError is set; Unity's Get, Post and Put attach one when the request is
                    // made.
                    downloadHandler = new DownloadHandler() { text = reader.ReadToEnd() };
                }
            }
            catch (Exception e)
            {
                isError = true;
                error = e.Message;
            }
            return new AsyncOperation() { isDone = true };
        }

        /// <summary>
        /// Releases the request's body with its upload handler.
        /// </summary>
        public void Dispose()
        {
            if (uploadHandler != null)
            {
                uploadHandler.Dispose();
            }
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public void Dispose()
        {
            data = null;
        }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}

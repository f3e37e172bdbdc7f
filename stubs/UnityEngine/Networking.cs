// Stand-in for Unity's engine: AsyncOperation and UnityWebRequest (http(s) through HttpClient off the main thread, files from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation
    {
        readonly SynchronizationContext m_Context = World.context;
        readonly List<Action<AsyncOperation>> m_Completed = new List<Action<AsyncOperation>>();
        volatile bool m_IsDone;

        public bool isDone => m_IsDone;

        // runs on the main thread; at once if the operation is already done
        public event Action<AsyncOperation> completed
        {
            add
            {
                lock (m_Completed)
                {
                    if (!m_IsDone)
                    {
                        m_Completed.Add(value);
                        return;
                    }
                }
                value(this);
            }
            remove
            {
                lock (m_Completed) m_Completed.Remove(value);
            }
        }

        internal void Complete()
        {
            Action<AsyncOperation>[] handlers;
            lock (m_Completed)
            {
                m_IsDone = true;
                handlers = m_Completed.ToArray();
                m_Completed.Clear();
            }
            foreach (var handler in handlers) m_Context.Post(_ => handler(this), null);
        }
    }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public sealed class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public sealed class UnityWebRequest
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly string url;
        UnityWebRequestAsyncOperation m_Operation;

        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => m_Operation != null && m_Operation.isDone;

        UnityWebRequest(string url) => this.url = url;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Operation = new UnityWebRequestAsyncOperation();
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(Download);
                return m_Operation;
            }
            try
            {
                // A local file is read at once on the calling thread, so the operation is already
                // done when SendWebRequest returns, and a completed handler runs as soon as it is
                // added. In Unity the request finishes asynchronously, after the call returns.
                downloadHandler.text = File.ReadAllText(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            m_Operation.Complete();
            return m_Operation;
        }

        async Task Download()
        {
            try
            {
                using var response = await s_Client.GetAsync(url);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            m_Operation.Complete();
        }
    }
}

// Stand-in of UnityEngine.WWW for running the game without the engine: a real HTTP GET (or file:// read) run in the background; yield it in a coroutine.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly string m_Url;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        volatile bool m_Done;

        public WWW(string url)
        {
            m_Url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                Uri uri = new Uri(m_Url);
                if (uri.IsFile) m_Bytes = File.ReadAllBytes(uri.LocalPath);
                else
                    using (HttpResponseMessage response = await client.GetAsync(uri, cancel.Token))
                    {
                        m_Bytes = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
            }
            catch (Exception e) { m_Error = e.Message; }
            m_Done = true;
        }

        public override bool keepWaiting { get { return !m_Done; } }
        // null on success; the status ("404 Not Found") or the failure message otherwise.
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

        // The body as UTF-8 (a byte-order mark is skipped); "" until done.
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose() { cancel.Cancel(); }
    }
}

// Stand-in for Unity's WWW and yield instructions; requests go through HttpClient, with hosts mapped by WWW_HOSTS (host=host:port,...).
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> request;

        public WWW(string url)
        {
            request = Fetch(Map(url));
        }

        public bool isDone { get { return request.IsCompleted; } }
        public byte[] bytes { get { return request.Status == TaskStatus.RanToCompletion ? request.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public string error { get { return request.IsFaulted ? request.Exception.InnerException.Message : null; } }
        /// <summary>
        /// Does nothing here, unlike Unity, which aborts a download still running.
        /// </summary>
        public void Dispose() { }

        static async Task<byte[]> Fetch(string url)
        {
            using (HttpResponseMessage response = await client.GetAsync(url))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        /// <summary>Points a URL's host (and port) at the address that WWW_HOSTS gives for it.</summary>
        public static string Map(string url)
        {
            UriBuilder uri = new UriBuilder(url);
            string authority = new Uri(url).Authority;
            foreach (string[] pair in (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(',').Select(p => p.Split('=')).Where(p => p.Length == 2 && p[0] == authority))
            {
                string[] target = pair[1].Split(':');
                uri.Host = target[0];
                uri.Port = target.Length > 1 ? int.Parse(target[1]) : 80;
            }
            return uri.Uri.ToString();
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class WaitForSeconds
    {
        internal readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }
}

// Stand-in for UnityEngine's WWW and WWWForm: real HTTP through HttpClient, finished as a coroutine yield (engine stand-in, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// WWW sends a GET, or a URL-encoded POST of the form's fields, in the background; its results
    /// show only once finished is set.
    /// </summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task task;
        volatile bool finished;
        byte[] data = new byte[0];
        string err;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            task = Fetch(url, form);
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage res = form == null
                    ? await client.GetAsync(url).ConfigureAwait(false)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                data = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
            }
            catch (Exception ex)
            {
                err = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            finished = true;
        }

        public bool isDone
        {
            get { return finished; }
        }

        public string error
        {
            get { return finished ? err : null; }
        }

        public byte[] bytes
        {
            get { return finished ? data : new byte[0]; }
        }

        public string text
        {
            get { return finished ? Encoding.UTF8.GetString(data) : ""; }
        }

        /// <summary>
        /// Empty, so a running request continues; Unity's Dispose aborts it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

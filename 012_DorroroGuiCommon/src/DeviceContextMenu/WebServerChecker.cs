namespace Dorroro.Gui.Common.DeviceContextMenu
{
    using System;
    using System.Net;
    using System.Threading.Tasks;

    /// <summary>
    /// Probes whether a device serves web pages at a URL before the browser is opened on it.
    /// </summary>
    public static class WebServerChecker
    {
        /// <summary>
        /// Sends a HEAD request to the URL. Any HTTP answer (also an error status) or a refused
        /// certificate means a web server answers there; no answer within the timeout, a refused
        /// connection or an unknown host means none does.
        /// </summary>
        public static async Task<bool> WebServerExistsAsync(string url, int timeoutSeconds)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            var responseTask = request.GetResponseAsync();
            var finished = await Task.WhenAny(responseTask, Task.Delay(TimeSpan.FromSeconds(timeoutSeconds))).ConfigureAwait(false);
            if (finished != responseTask)
            {
                request.Abort();
                return false;
            }

            try
            {
                using (await responseTask.ConfigureAwait(false))
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    ex.Response.Dispose();
                    return true;
                }

                return ex.Status == WebExceptionStatus.TrustFailure || ex.Status == WebExceptionStatus.SecureChannelFailure;
            }
        }
    }
}

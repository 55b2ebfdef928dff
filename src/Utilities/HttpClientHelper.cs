/*
 * Sends GET and form-encoded POST requests through one HttpClient shared by all callers and
 * returns the response body as text. Any exception is logged with the URL and turned into an empty
 * string, so callers cannot tell a failed request from an empty body.
 */
using K12SmartLessonForPad.ScreenDevice.Managers;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public class HttpClientHelper
    {
        private static HttpClient _httpPlatForm;
        static HttpClientHelper()
        {
            // Created once in the static constructor and reused for every request from both
            // methods.
            _httpPlatForm = new HttpClient();
        }

        /// <summary>
        /// Get请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task<string> Get(string url)
        {
            try
            {
                var result = await _httpPlatForm.GetAsync(url);
                // The body is read whatever the status code, so an error page comes back like any
                // other text.
                string html = await result.Content.ReadAsStringAsync();
                return html;
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("Get:网络请求失败:" + url);
                return string.Empty;
            }
        }

        /// <summary>
        /// Post请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<string> Post(string url, FormUrlEncodedContent content)
        {
            try
            {
                var result = await _httpPlatForm.PostAsync(url, content);
                string html = await result.Content.ReadAsStringAsync();
                return html;
            }
            catch(Exception ex)
            {
                LoggerManager.LogInstance.Error("Post:网络请求失败:" + url);
                return string.Empty;
            }
        }
    }
}

using System;
using System.Net;
using System.Xml.Serialization;

namespace Installer.Helpers
{
    /// <summary>
    /// Reads data from http urls and local paths alike.
    /// </summary>
    public static class WebHelper
    {
        /// <summary>
        /// Returns the xml data at the url or path, or null when it can not be read.
        /// The WebException of an http url (no connection, 404) reaches the caller.
        /// </summary>
        public static T GetXmlData<T>(string urlOrPath) where T : class
        {
            try
            {
                using (var response = WebRequest.Create(urlOrPath).GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Debug($"Can not read [{urlOrPath}]: {exception.Message}");
                if (exception is WebException && urlOrPath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    throw;
                }
                return null;
            }
        }

        public static bool TryGetContentLengthFromUrl(string url, out long length, out Exception exception)
        {
            length = 0;
            exception = null;
            try
            {
                var request = WebRequest.Create(url);
                if (request is HttpWebRequest)
                {
                    request.Method = WebRequestMethods.Http.Head;
                }

                using (var response = request.GetResponse())
                {
                    length = response.ContentLength;
                }
                return length >= 0;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}

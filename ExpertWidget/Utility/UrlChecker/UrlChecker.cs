/*
 * Checks a URL string either by its syntax alone or by sending a request to it.
 */
using System;
using System.Net;

namespace ExpertWidget.Utility.UrlChecker
{
    public class UrlChecker
    {
        public static bool VerifyFormat(string UrlPath)
        {
            Uri uriResult;
            bool result = Uri.TryCreate(UrlPath, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps || uriResult.Scheme == Uri.UriSchemeFtp || uriResult.Scheme == Uri.UriSchemeMailto);

            return result;
        }

        public static bool GetResponse(string UrlPath)
        {
            try
            {
                var httpWebRequest = WebRequest.Create(UrlPath);
                // HEAD asks for headers only; the response is disposed at once, and any exception,
                // such as an unreachable host, is logged and returned as false.
                httpWebRequest.Method = "HEAD";
                httpWebRequest.GetResponse().Dispose();
            } 
            catch
            {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "UrlChecker", "unable to get response when checking URL");
                return false;
            }

            return true;
        }
    }
}

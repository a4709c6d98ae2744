/*
 * Downloads a URL either as UTF-8 text or into a file, using a new WebClient on each call. Any
 * exception is logged through Log.Log.Info and reported as an empty string or false instead of
 * being thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using Telnera.Com.Log;

namespace Telnera.Com.Net
{
    public class HttpUtil
    {
        public HttpUtil()
        { 
        
        }
        /// <summary>
        /// An empty result means either a failed request or an empty page; callers cannot tell
        /// these apart.
        /// </summary>
        public static string GetHttp(string surl)
        {
            try
            {
                WebClient webClient = new WebClient();
                // Pages are decoded as UTF-8, whatever the machine's ANSI code page.
                using (StreamReader sr = new StreamReader( webClient.OpenRead(surl),System.Text.Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Log.Log.Info("HttpUtil:" + ex.ToString());
                return "";
            } 
        }

        /// <summary>
        /// Returns true only when DownloadFile completes without throwing.
        /// </summary>
        public static bool GetHttp(string surl, string fileName)
        {
            try
            {
                WebClient webClient = new WebClient();
                webClient.DownloadFile(surl, fileName); 
            }
            catch (Exception ex)
            {
                Log.Log.Info("HttpUtil:" + ex.ToString());
                return false;
            }
            return true;
        }
    }
}

/*
 * Checks an activation key against a remote endpoint list service. IsActivationKeyValid posts the
 * key as a form field, decodes the reply as UTF-8 JSON and counts the key as valid only if the
 * reply parses as a non-empty array of VPNLocation entries. Any failure, whether network, HTTP
 * status or JSON shape, is logged and turns into false rather than an exception.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Management;
using System.Security;
using System.Security.Principal;
using System.Windows;
using velraren.SDK.Helper;
using Newtonsoft.Json;

namespace dravoVik.ModelHelper
{
    public class VPNLocation
    {
        /// <summary>
        /// Lower-case names match the JSON keys as sent, so Json.NET maps them without attributes.
        /// </summary>
        public string ip { get; set; }
        public string location { get; set; }
    }
    public class VPNLocationFailure
    {
        public string status { get; set; }
        public string message { get; set; }
    }
    public static class VPNHelper
    {
        private static string RemoteURI = "https://api.service.example:3000/get_endpoints";
        /// <summary>
        /// Determines whether the key is valid or not and had all
        /// the neseccary rights.
        /// </summary>
        /// <param name="activationKey"></param>
        /// <returns></returns>
        public static bool IsActivationKeyValid( string activationKey)
        {
            try
            {
                string responseJson = string.Empty;
                // The WebClient is disposed after a single synchronous POST; the calling thread
                // blocks until the reply arrives or the request fails.
                using (WebClient wc = new WebClient())
                {
                    var postData = new NameValueCollection();
                    postData.Add("activation_key", activationKey);
                    var response = wc.UploadValues(RemoteURI, "POST", postData);
                    responseJson = System.Text.Encoding.UTF8.GetString(response);
                }
                // Worked cases: "[]" gives Count 0, so false. A JSON object such as a failure
                // status cannot become a list and throws, so false. A literal "null" deserializes
                // to null, .Count throws, so false.
                return JsonConvert.DeserializeObject<List<VPNLocation>>(responseJson).Count>0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VPNHelper->IsActivationKeyValid");
                return false;
            }
        }
    }
    public class NotifyHelper
    {
    }
}

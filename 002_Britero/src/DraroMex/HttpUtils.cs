using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using LitJson;

namespace DraroMex
{
    /// <summary>
    /// What the app, user and pay center clients share: the md5 sum and one JSON request.
    /// A request posts its fields as a JSON object; every answer is
    /// {"error":code,"errorMsg":"...","data":{...}} with code 0 for success.
    /// </summary>
    public static class HttpUtils
    {
        public delegate void SuccessHandler(JsonData data);
        public delegate void FailHandler(int code, string msg);
        /// <summary>
        /// Gets every answer; code -1 is a network error and msg then says what failed.
        /// </summary>
        public delegate void ResponseHandler(int code, JsonData data, string msg);

        /// <summary>
        /// MD5 as 32 lower-case hex digits.
        /// </summary>
        public static string Md5Sum(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        public static string Md5Sum(string text)
        {
            return Md5Sum(Encoding.UTF8.GetBytes(text));
        }

        public static void Post(string url, JsonData param, ResponseHandler handler)
        {
            Britero.Engine.Instance.StartCoroutine(PostCoroutine(url, param, handler));
        }

        public static void Post(string url, JsonData param, SuccessHandler onSuccess, FailHandler onFail)
        {
            Post(url, param, delegate(int code, JsonData data, string msg) {
                if (code == 0) {
                    onSuccess(data);
                } else {
                    onFail(code, msg);
                }
            });
        }

        private static IEnumerator PostCoroutine(string url, JsonData param, ResponseHandler handler)
        {
            WWW www = new WWW(url, Encoding.UTF8.GetBytes(param.ToJson()));
            yield return www;

            if (www.error != null) {
                handler(-1, null, www.error);
                yield break;
            }
            JsonData answer = JsonMapper.ToObject(www.text);
            handler((int)answer["error"], answer["data"], (string)answer["errorMsg"]);
        }
    }
}

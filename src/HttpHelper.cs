/*
 * Sends HTTP requests through a throwaway game object per call. A POST builds form fields from the
 * data, while a GET sends no form. The helper object is destroyed when its result arrives, before
 * the caller's callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MethodTypeInfo
{
    public const string GET = "GET";
    public const string POST = "POST";
}

public static class ResponseTypeInfo
{
    public const string TEXT = "TEXT";
    public const string BYTE = "BYTE";
}

/// <summary>
/// HTTP 请求：每个请求一个 HttpHelperItem（挂在跨场景保留的物体上），POST 的数据转成 WWWForm。
/// The callback gets the text or the bytes, or "error".
/// </summary>
public static class HttpHelper
{
    public static void Request(string url, string method, Dictionary<string, object> data, Action<object> callback, string responseType)
    {
        WWWForm form = null;
        if (method == MethodTypeInfo.POST)
        {
            form = new WWWForm();
            if (data != null)
            {
                foreach (KeyValuePair<string, object> kv in data)
                {
                    // A null value becomes an empty field; any other value is sent as its ToString
                    // text.
                    form.AddField(kv.Key, kv.Value == null ? string.Empty : kv.Value.ToString());
                }
            }
        }
        GameObject go = new GameObject("HttpHelperItem");
        // Keeping the object across scene loads lets a response that arrives after a scene change
        // still reach the callback.
        UnityEngine.Object.DontDestroyOnLoad(go);
        HttpHelperItem item = go.AddComponent<HttpHelperItem>();
        item.Request(url, form, result =>
        {
            UnityEngine.Object.Destroy(go);
            if (callback != null)
            {
                callback(result);
            }
        }, responseType);
    }
}

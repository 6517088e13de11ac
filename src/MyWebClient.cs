/*
 * Web client whose every request times out after the timeout field's seconds, 7200 by default.
 */
using System;
using System.Net;
using UnityEngine;

[Serializable]
public class MyWebClient : WebClient
{
    [Tooltip("The timeout in seconds")]
    public int timeout = 7200;

    protected override WebRequest GetWebRequest(Uri uri)
    {
        WebRequest w = base.GetWebRequest(uri);
        w.Timeout = timeout * 1000;

        return w;
    }
}

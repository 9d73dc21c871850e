/*
 * A WebClient that gives every request it creates the same connect and read/write timeout: 60000
 * ms unless changed.
 */
using System;
using System.Net;

class ThisWebClient : WebClient {
    private int timeout = 60000;

    protected override WebRequest GetWebRequest(Uri address) {
        HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
        request.Timeout = timeout;
        request.ReadWriteTimeout = timeout;
        return request;
    }

    /// <summary>
    /// Affects only requests created after the call.
    /// </summary>
    public void SetTimeout(int timeout) {
        this.timeout = timeout;
    }
}

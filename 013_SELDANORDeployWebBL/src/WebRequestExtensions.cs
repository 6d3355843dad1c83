/*
 * Adds an extension that returns a WebRequest's response even when the server answers with an
 * error status, so callers can read the error response.
 */
using System;
using System.Net;

public static class WebRequestExtensions
{
    public static WebResponse GetResponseWithoutException(this WebRequest request)
    {
        if (request == null)
        {
            throw new ArgumentNullException("request");
        }

        try
        {
            return request.GetResponse();
        }
        catch (WebException e)
        {
            // This is null when no response arrived at all, as after a failed connection.
            return e.Response;
        }
    }
}

namespace SELDANOR.Web
{
    /// <summary>
    /// How a REST resource is called. GetByIdentifier is a GET of "resource/{id}". Get and Post are
    /// the same values under the names task files use.
    /// </summary>
    public enum RequestMethods
    {
        GET,
        POST,
        GetByIdentifier,
        Get = GET,
        Post = POST
    }
}

namespace SELDANOR.Web
{
    /// <summary>
    /// How the parameters of a POST travel: FormUrlEncoded sends them as form fields.
    /// </summary>
    public enum RequestMethodContent
    {
        Json,
        FormUrlEncoded
    }
}

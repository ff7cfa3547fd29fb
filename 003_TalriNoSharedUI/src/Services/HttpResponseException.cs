namespace TalriNo.SharedUI.Services;

/// <summary>
/// Thrown by APITalriNoService when a server reply can't be turned into the expected result.
/// </summary>
public class HttpResponseException : Exception
{
    public HttpResponseException(string message) : base(message)
    {
    }

    public HttpResponseException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

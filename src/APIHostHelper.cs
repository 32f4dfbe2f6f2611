/// <summary>
/// Returns one fixed base address for API requests; nothing is read from configuration.
/// </summary>
public class APIHostHelper
{
    public static string GetAPIHost()
    {
        return "http://dev.api-host.example/CardMonopoly/api/";
    }
}

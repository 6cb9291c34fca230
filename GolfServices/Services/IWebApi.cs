namespace GolfServices.Services
{
    /// <summary>
    /// The club's web interface; the program calls nothing on it yet.
    /// </summary>
    public interface IWebApi
    {
    }

    public class WebApi : IWebApi
    {
    }
}

using CalroVio.Services.AuthenticationServiceReference;

namespace CalroVio.Services
{
    /// <summary>
    /// The clients of the web services, one each, shared by the view models.
    /// </summary>
    public static class ServiceManager
    {
        public static AuthenticationServiceClient authenticationClient = new AuthenticationServiceClient();
    }
}

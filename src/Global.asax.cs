/*
 * Runs once at application start, handing Web API setup to WebApiConfig.Register before any
 * request is routed.
 */
using System.Web;
using System.Web.Http;
using System.Web.Security;
using System.Web.SessionState;

namespace AirMonit_SERVICE
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}

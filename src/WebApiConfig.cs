/*
 * Sets up routing: attribute routes first, so the controller's Route actions resolve, then a
 * conventional api/{controller}/{id} route with an optional id.
 */
using System.Web;
using System.Web.Http;

namespace AirMonit_SERVICE
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API configuration and services

            // Web API attribute routes
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}

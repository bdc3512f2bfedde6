/*
 * Sets up routing once at application start: OData queries and writes over Orders, Web API routes
 * by action name or by id, the hub polling route, and MVC pages that default to Testing/Index.
 */
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using EJGrid.Models;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.SignalR;

namespace EJGrid
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(config =>
            {
                var builder = new ODataConventionModelBuilder();
                builder.EntitySet<Order>("Orders");
                // Turns on $count, $filter, $orderby and $select for all OData routes, and
                // MaxTop(null) leaves $top uncapped.
                config.Count().Filter().OrderBy().Select().MaxTop(null);
                config.MapODataServiceRoute("odata", "odata", builder.GetEdmModel());
                config.EnableDependencyInjection();
                // Registered before DefaultApi, so api/Orders/ExcelExport binds ExcelExport as the
                // action name.
                config.Routes.MapHttpRoute("Export", "api/{controller}/{action}");
                config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            });
            RouteTable.Routes.Add(new Route("signalr", new HubHandler()));
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Testing", action = "Index", id = UrlParameter.Optional });
        }
    }
}

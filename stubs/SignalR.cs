// Stand-in for SignalR, which can't run here: calls on a hub's clients are queued in memory for the
// connections they reach, and clients fetch them over GET /signalr.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace Microsoft.AspNet.SignalR
{
    public class Hub
    {
        public HubCallerContext Context { get; set; }
        public HubConnectionContext Clients { get; set; }

        public virtual Task OnConnected()
        {
            return Task.FromResult(0);
        }
    }

    public class HubCallerContext
    {
        public string ConnectionId { get; set; }
    }

    public class HubConnectionContext
    {
        public dynamic All { get; set; }
        public dynamic Caller { get; set; }
    }

    public class ClientProxy : DynamicObject
    {
        internal static Dictionary<string, List<object>> Messages = new Dictionary<string, List<object>>();
        string hub, connectionId;

        public ClientProxy(string hub, string connectionId)
        {
            this.hub = hub;
            this.connectionId = connectionId;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            lock (Messages)
            {
                foreach (var id in Messages.Keys.Where(id => id.StartsWith(hub + ".") && (connectionId == null || id == connectionId)))
                {
                    Messages[id].Add(new { Hub = hub, Method = binder.Name, Args = args });
                }
            }
            result = Task.FromResult(0);
            return true;
        }
    }

    public class ConnectionManager
    {
        public Hub GetHubContext(string hubName)
        {
            return new Hub { Clients = new HubConnectionContext { All = new ClientProxy(hubName, null) } };
        }
    }

    public static class GlobalHost
    {
        public static ConnectionManager ConnectionManager = new ConnectionManager();
    }

    public class HubHandler : IRouteHandler, IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }

        /// <summary>
        /// Connections are never removed from the queue table and no disconnect is raised, unlike
        /// SignalR, which drops connections that time out and calls the hub's OnDisconnected.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string id = context.Request["connectionId"], name = context.Request["hub"];
            if (id == null)
            {
                // The hub is matched by exact class name only; SignalR also finds hubs by a
                // HubName attribute.
                Type type = context.ApplicationInstance.GetType().BaseType.Assembly.GetTypes().First(t => t.Name == name && t.IsSubclassOf(typeof(Hub)));
                id = name + "." + Guid.NewGuid();
                lock (ClientProxy.Messages)
                {
                    ClientProxy.Messages[id] = new List<object>();
                }
                var hub = (Hub)Activator.CreateInstance(type);
                hub.Context = new HubCallerContext { ConnectionId = id };
                hub.Clients = new HubConnectionContext { All = new ClientProxy(name, null), Caller = new ClientProxy(name, id) };
                hub.OnConnected().Wait();
            }
            List<object> messages;
            lock (ClientProxy.Messages)
            {
                messages = ClientProxy.Messages[id];
                ClientProxy.Messages[id] = new List<object>();
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(new JavaScriptSerializer().Serialize(new { ConnectionId = id, Messages = messages }));
        }
    }
}

/*
 * Sends each newly connected client its own connection id through a notifyConnected callback, then
 * runs the base connection handling.
 */
using Microsoft.AspNet.SignalR;
using System.Threading.Tasks;

namespace EJGrid.Hub
{
    public class MainHub : Microsoft.AspNet.SignalR.Hub
    {
        public override Task OnConnected()
        {
            Clients.Caller.notifyConnected(Context.ConnectionId);
            return base.OnConnected();
        }
    }
}

/*
 * Exposes a POST action that loads five Orders from the NORTHWND database and pushes them to every
 * client of the hub named "MainHub" through its refreshData callback. Any exception during the
 * load or the broadcast becomes a 500 response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using EJGrid.Models;
using Microsoft.AspNet.SignalR;

namespace EJGrid.Controllers
{
    public class SignalRTestController : ApiController
    {
        [HttpPost]
        public void Post()
        {
            try
            {
                var context = GlobalHost.ConnectionManager.GetHubContext("MainHub");
                var data = Data();
                context.Clients.All.refreshData(data);
            }
            catch (Exception)
            {
                throw new HttpResponseException(HttpStatusCode.InternalServerError);
            }


        }

        private List<Order> Data()
        {
            using (NORTHWNDEntities db = new NORTHWNDEntities())
            {
                // ToList runs the query while the context is still open, before the using block
                // disposes it.
                return db.Orders.Take(5).ToList();
            }
        }
    }
}

/*
 * Serves orders through an OData endpoint and exports them as Excel, PDF or Word files. Reads
 * return a queryable that OData options refine, and creates, updates and deletes save through the
 * same Entity Framework context. Each export action reads a JSON grid description from the
 * request's GridModel parameter and turns it into grid properties by reflection. It then loads
 * every order and hands both to the matching exporter.
 */
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.OData;
using EJGrid.Models;
using System;
using System.Collections.Generic;
using System.Web.Http.Filters;
using Syncfusion.EJ.Export;
using System.Web.UI;
using Syncfusion.JavaScript.Models;
using System.Web;
using System.Collections;
using System.Net.Http;
using System.Reflection;
using Syncfusion.XlsIO;
namespace EJGrid.Controllers
{
    public class OrdersController : ODataController
    {
        /// <summary>
        /// Shared by every action of this controller instance and released in Dispose.
        /// </summary>
        NORTHWNDEntities db = new NORTHWNDEntities();

        /// <summary>
        /// The attribute applies the request's OData query options, such as filter or top, to the
        /// returned queryable, so they can be translated into the database query.
        /// </summary>
        [EnableQuery]
        public IQueryable<Order> Get()
        {
            return db.Orders;
        }

        [HttpPost]
        [ActionName("ExcelExport")]
        public void ExcelExport()
        {

            String griddata = HttpContext.Current.Request.Params["GridModel"];
       
            GridProperties obj = ConvertGridObject(griddata);
            ExcelExport exp = new ExcelExport();
            // Loads every order into memory before handing the list to the exporter.
            var data = db.Orders.ToList();
            exp.Export(obj, data, "Export.xlsx", ExcelVersion.Excel2010, false, false, "flat-saffron");

        }

        [ActionName("PdfExport"),HttpPost]
        public void PdfExport()
        {
            String griddata = HttpContext.Current.Request.Params["GridModel"];

            GridProperties obj = ConvertGridObject(griddata);
            PdfExport exp = new PdfExport();
            var data = db.Orders.ToList();
            exp.Export(obj, data, "Export.pdf");
        }

        [ActionName("WordExport"), HttpPost]
        public void WordExport()
        {
            String griddata = HttpContext.Current.Request.Params["GridModel"];

            GridProperties obj = ConvertGridObject(griddata);
            WordExport exp = new WordExport();
            var data = db.Orders.ToList();
            exp.Export(obj, data, "Export.docx");
        }

        private GridProperties ConvertGridObject(string gridProperty)
        {
            System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The JSON object comes back as a dictionary, so enumerating it yields string keys
            // paired with loosely typed values.
            IEnumerable items = (IEnumerable)ser.Deserialize(gridProperty, typeof(IEnumerable));
            GridProperties param = new GridProperties();
            foreach (KeyValuePair<string, object> item in items)
            {
                // Keys match properties ignoring case, so a key "columns" sets Columns. Keys with
                // no matching public instance property are skipped.
                PropertyInfo property = param.GetType().GetProperty(item.Key, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                if (property != null)
                {
                    Type type = property.PropertyType;
                    // Serializing the loose value and deserializing it as the property's type
                    // turns nested dictionaries and lists into the typed objects the property
                    // expects.
                    String str = ser.Serialize(item.Value);
                    object value = ser.Deserialize(str, type);
                    property.SetValue(param, value, null);
                }
            }

            return param;
        }


        // PUT: odata/Orders(5)
        public async Task<Order> Put(int key, Order order)
        {
            // The lookup uses the body's OrderID. When no row exists, the request ends with 404
            // Not Found.
            Order existing = await db.Orders.FindAsync(order.OrderID) ?? throw new HttpResponseException(HttpStatusCode.NotFound);
            // Copies the incoming values onto the tracked entity so that saving writes them to the
            // existing row.
            db.Entry(existing).CurrentValues.SetValues(order);
            await db.SaveChangesAsync();
            return order;
        }

 
     
      
        // POST: odata/Orders
        public async Task<Order> Post(Order order)
        {

            db.Orders.Add(order);
            await db.SaveChangesAsync();
            return order;
        }

        // DELETE: odata/Orders(5)
        public async Task<IHttpActionResult> Delete([FromODataUri] int key)
        {
            Order order = await db.Orders.FindAsync(key);
            if (order == null)
            {
                return NotFound();
            }

            db.Orders.Remove(order);
            await db.SaveChangesAsync();

            // Success answers 204 No Content with no body.
            return StatusCode(HttpStatusCode.NoContent);
        }

        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}

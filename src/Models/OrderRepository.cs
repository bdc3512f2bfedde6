/*
 * Keeps up to 100 Northwind orders in the ASP.NET session under "Orders", loading them from the
 * database on a session's first access. Add, Delete and Update each call GetAllRecords, so they
 * all change that one per-session list and never write back to the database. Each loaded order
 * gets a ComplexProp carrying its OrderID and a Verified flag set from its freight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace EJGrid.Models
{
    public static class OrderRepository
    {
        public static IList<EditableOrder> GetAllRecords()
        {
            // An order counts as verified only when its freight is strictly above 30: a freight of
            // 30 gives false, and 30.5 gives true.
            int VerifiedFreight = 30;
            // This is null on a session's first call, which triggers the load below; later calls
            // return the same cached list object.
            IList<EditableOrder> orders = (IList<EditableOrder>)HttpContext.Current.Session["Orders"];
            if (orders == null)
            {
                NorthwindDataContext db = new NorthwindDataContext();
                // Take(100) caps the cache at the first 100 orders the query returns, and ToList
                // stores materialised objects in the session rather than a query.
                HttpContext.Current.Session["Orders"] = orders = (from ord in db.Orders.Take(100)
                              select new EditableOrder
                              {
                                  OrderID = ord.OrderID,
                                  OrderDate = ord.OrderDate,
                                  CustomerID = ord.CustomerID,
                                  EmployeeID = ord.EmployeeID,
                                  Freight = ord.Freight,
                                  ShipAddress = ord.ShipAddress,
                                  ShipCity = ord.ShipCity,
                                  ShipName = ord.ShipName,
                                  ShipPostalCode = ord.ShipPostalCode,
                                  ShipRegion = ord.ShipRegion,
                                  ShipCountry = ord.ShipCountry
                              }).ToList();
                // Adding a compex type.
                foreach (EditableOrder ord in orders)
                {
                    // The complex property copies the order's key at load time.
                    ord.ComplexProp = new ComplexProp { OrderID = ord.OrderID };
                    if (ord.Freight > VerifiedFreight)
                        ord.Verified = true;
                    else
                        ord.Verified = false;
                }
            }
            return orders;
        }

        public static void Add(EditableOrder temp)
        {
            // Inserting at index 0 puts new orders at the front of the session list.
            GetAllRecords().Insert(0, temp);
        }

        public static void Delete(int key)
        {
            // FirstOrDefault yields null when no order has this key; otherwise only the first
            // match is removed.
            EditableOrder order = GetAllRecords().Where(o => o.OrderID == key).FirstOrDefault();
            GetAllRecords().Remove(order);
        }

        public static void Update(EditableOrder temp)
        {
            // Orders are matched by OrderID, and when nothing matches the update changes nothing.
            var order = GetAllRecords().Where(o => o.OrderID == temp.OrderID).FirstOrDefault();
            if (order != null)
            {
                // ComplexProp is not copied, so it keeps the value set at load.
                order.OrderID = temp.OrderID;
                order.CustomerID = temp.CustomerID;
                order.EmployeeID = temp.EmployeeID;
                order.OrderDate = temp.OrderDate;
                order.ShipAddress= temp.ShipAddress;
                order.ShipCity = temp.ShipCity;
                order.ShipCountry = temp.ShipCountry;
                order.ShipName = temp.ShipName;
                order.ShipRegion = temp.ShipRegion;
                order.ShipPostalCode = temp.ShipPostalCode;
                order.Freight = temp.Freight;
                order.Verified = temp.Verified;
            }
        }

        #region Properties

        #region Child
        /// <summary>
        /// A nested type that none of the repository methods here use.
        /// </summary>
        public class Employee
        { 
            public Int64 EmployeeID{ get; set;}
            public string FirstName { get; set; }
            public string LastName { get; set; }
        }
        #endregion
        #endregion
    }
}

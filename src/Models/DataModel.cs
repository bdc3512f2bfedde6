/*
 * Holds plain classes whose properties wrap private fields, and the Entity Framework context whose
 * Orders set backs the orders controller. The context is configured from a named connection string
 * and refuses to build its model by Code First.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace EJGrid.Models
{
    public class ChildItem
    {
        private decimal _test;

        public decimal Test
        {
            get { return _test; }
            set { _test = value; }
        }
    }

    public class Product
    {
        private int m_ProductID;
        private string m_ProductName;
        private bool m_Discontinued;

        public int ProductID
        {
            get { return m_ProductID; }
            set { m_ProductID = value; }
        }

        public string ProductName
        {
            get { return m_ProductName; }
            set { m_ProductName = value; }
        }

        public bool Discontinued
        {
            get { return m_Discontinued; }
            set { m_Discontinued = value; }
        }
    }

    public class Employee
    {
        private int _trueCount;
        private int m_EmployeeID;
        private string m_Title;
        private string m_FirstName;
        private string m_City;
        private string m_Country;
        public int TrueCount
        {
            get { return _trueCount; }
            set { _trueCount = value; }
        }

        public int EmployeeID
        {
            get { return m_EmployeeID; }
            set { m_EmployeeID = value; }
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        public string FirstName
        {
            get { return m_FirstName; }
            set { m_FirstName = value; }
        }

        public string City
        {
            get { return m_City; }
            set { m_City = value; }
        }

        public string Country
        {
            get { return m_Country; }
            set { m_Country = value; }
        }
    }

   

    /// <summary>
    /// Each instance is its own unit of work, and callers must dispose it to release its
    /// connection.
    /// </summary>
    public class NORTHWNDEntities : DbContext
    {
        /// <summary>
        /// The "name=" form requires a connection string with this name in the application's
        /// configuration; without one, construction fails.
        /// </summary>
        public NORTHWNDEntities()
            : base("name=NORTHWNDEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Code First from building the model from the classes, so the
            // mapping must come from the model metadata the connection string refers to.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Queries on this set reach the table mapped to Order. Because the property is virtual, it
        /// can be replaced in tests.
        /// </summary>
        public virtual  DbSet<Order> Orders { get; set; }
    
    }
}

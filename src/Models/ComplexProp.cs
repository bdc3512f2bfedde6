/*
 * Holds a single order key used as a nested complex property.
 */
using System.Web;

namespace EJGrid.Models
{
    public class ComplexProp
    {
        public int OrderID { get; set; }
    }
}

/*
 * Mutable data holder for a product's ID, category, prices and quantity.
 */
namespace EJGrid.Models
{
    public class ProductDetails
    {
        public int ProductID { get; set; }
        /// <summary>
        /// Null means no value, distinct from zero.
        /// </summary>
        public int? CategoryID { get; set; }
        public decimal? UnitPrice { get; set; }
        public decimal? SubTotal { get; set; }
        public int QuantityPerUnit { get; set; }
    }
}

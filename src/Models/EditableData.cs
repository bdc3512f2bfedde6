/*
 * Declares plain data classes: an order record whose OrderID and EmployeeID carry DataAnnotations
 * validation, and a label/value pair of strings.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace EJGrid.Models
{
    public class EditableOrder2
    {
        /// <summary>
        /// A non-null OrderID outside 1 to 9 fails model validation, while a null value passes,
        /// because Range only checks values that are present.
        /// </summary>
        [Range(1, 9, ErrorMessage = "EmployeeID must be between 0 and 9.")]
        public int? OrderID { get; set; }
        [Required(AllowEmptyStrings = false, ErrorMessage = "EmployeeID cannot be null")]
        public int? EmployeeID { get; set; }
        public string CustomerID { get; set; }
        public string CompanyName { get; set; }
        public string ShipCity { get; set; }
    }

    public class autoCompleteValues
    {
        public string label { get; set; }
        public string value { get; set; }
    }
}

/*
 * Declares a rule-type enumeration with explicit values 1 to 3, and the goal view model, which
 * holds nullable identifiers, nullable dates and display names.
 */
using System;

namespace EJGrid.Models
{
    /// <summary>
    /// Numbering starts at 1, so default(eRuleType), which is 0, matches no named member.
    /// </summary>
    public enum eRuleType
    {
        Total = 1,
        Percentage = 2,
        Flat = 3
    }
    public class GoalViewModel
    {
        public int? ID { get; set; }
        public int? DealerProductID { get; set; }
        public string DealerProduct { get; set; }
        public int? ContactID { get; set; }
        public int? DealerID { get; set; }
        public int? GoalType { get; set; }
        public int? RuleType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string ContactName { get; set; }
        public string DealershipName { get; set; }
    }
}

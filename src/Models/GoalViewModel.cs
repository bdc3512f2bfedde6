/*
 * Defines view models for bonus rules and a details model that bundles one goal with its list of
 * rules, so a view receives both in a single object.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace EJGrid.Models
{
    public class GoalRuleViewModel
    {
        public int? Id { get; set; }
        public int? GoalRuleID { get; set; }
        public int RuleType { get; set; }
        public double LowRange { get; set; }
        public double HighRange { get; set; }
        public decimal BonusAmount { get; set; }
        public double BonusPercentage { get; set; }
    }

    public class GoalDetailsViewModel
    {
        public IEnumerable<GoalRuleViewModel> Rules { get; set; }
        public GoalViewModel Goal { get; set; }
        /// <summary>
        /// Both properties are filled here, so a new details model has an empty rule list and an
        /// empty goal instead of nulls. An object initializer that sets Goal replaces this default.
        /// </summary>
        public GoalDetailsViewModel()
        {
           Rules = new List<GoalRuleViewModel>();
           Goal = new GoalViewModel();
        }           
    }
}

/*
 * MVC controller that serves a goal details page and a JSON endpoint for goal rules. Index builds
 * a details model whose goal has ID 1. AddEditGoalRule relies on the model binder's validation: on
 * failure it returns every error message, otherwise a fixed one-rule list. Both results are
 * wrapped in TestingHelper, with the payload serialized to a string inside the JSON.
 */
using EJGrid.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace EJGrid.Views
{
    public class TestingController : Controller
    {
        // GET: Testing
        public ActionResult Index()
        {
            GoalDetailsViewModel gv = new GoalDetailsViewModel() {
                Goal = new GoalViewModel() {
                    ID = 1
                },
            };
            return View(gv);
        }

        /// <summary>
        /// Accepts GET as well as POST, which is why each Json call passes AllowGet; without it, a
        /// GET request would be refused.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
        public ActionResult AddEditGoalRule(GoalRuleViewModel value) {
            if (!ModelState.IsValid) {
                List<string> errors = new List<string>();
                // Gathers messages from every bound property into one flat list, so the client
                // receives the texts without the property names.
                foreach (var val in ModelState.Values)
                {
                    foreach (var err in val.Errors) 
                    {
                        errors.Add(err.ErrorMessage);
                    }
                }
                // value holds a JSON string inside the JSON response, so the client must parse
                // value a second time.
                TestingHelper res = new TestingHelper() { error = true, value = new JavaScriptSerializer().Serialize(errors) };
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            else {
                TestingHelper res = new TestingHelper();
                List<GoalRuleViewModel> rules = new List<GoalRuleViewModel>();
                rules.Add(new GoalRuleViewModel() {
                    BonusAmount = 123,
                    HighRange = 2,
                    LowRange = 1
                });
                res.error = false;
                res.value = new JavaScriptSerializer().Serialize(rules);
                return Json(res, JsonRequestBehavior.AllowGet);
            }            
        }

        /// <summary>
        /// The serializer writes the public fields error and value as the response body.
        /// </summary>
        public class TestingHelper 
        {
            public bool error;
            public string value;
            public TestingHelper() 
            {                
            }
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Xunit;

namespace EJGrid.Tests
{
    public class SiteTests : IClassFixture<Site>
    {
        Site site;
        JavaScriptSerializer json = new JavaScriptSerializer();

        public SiteTests(Site site)
        {
            this.site = site;
        }

        string Get(string path)
        {
            var response = site.Client.GetAsync(path).Result;
            Assert.True(response.IsSuccessStatusCode, path + ": " + response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void GoalPageShowsGoalOne()
        {
            Assert.Contains("Goal 1", Get("Testing/Index"));
        }

        [Fact]
        public void GoalRuleCheckAnswersOneRuleOrTheBindingErrors()
        {
            var valid = json.Deserialize<Dictionary<string, object>>(Get("Testing/AddEditGoalRule?RuleType=2&LowRange=1"));
            Assert.Equal(false, valid["error"]);
            Assert.Single(json.Deserialize<object[]>((string)valid["value"]));
            var invalid = json.Deserialize<Dictionary<string, object>>(Get("Testing/AddEditGoalRule?RuleType=abc"));
            Assert.Equal(true, invalid["error"]);
            Assert.Equal(new[] { "The value 'abc' is not valid for RuleType." }, json.Deserialize<string[]>((string)invalid["value"]));
        }

        [Fact]
        public void HubTellsOnlyTheConnectingClientItsId()
        {
            var first = json.Deserialize<Dictionary<string, object>>(Get("signalr?hub=MainHub"));
            var second = json.Deserialize<Dictionary<string, object>>(Get("signalr?hub=MainHub"));
            var message = (Dictionary<string, object>)Assert.Single((ArrayList)second["Messages"]);
            Assert.Equal("notifyConnected", message["Method"]);
            Assert.Equal(second["ConnectionId"], ((ArrayList)message["Args"])[0]);
            Assert.Empty((ArrayList)json.Deserialize<Dictionary<string, object>>(Get("signalr?connectionId=" + first["ConnectionId"]))["Messages"]);
        }
    }
}

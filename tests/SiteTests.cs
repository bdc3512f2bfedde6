/*
 * Drives the whole site end to end over HTTP. Site starts it once per test class through the start
 * script on a free local port, after deleting the SQLite file so rows added by an earlier run are
 * gone, and waits until the goal page answers. SiteTests shares that one server and database, and
 * reads JSON through Get, order ids through Ids and new keys through Create.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace EJGrid.Tests
{
    public class Site : IDisposable
    {
        Process start;
        public HttpClient Client;

        public Site()
        {
            string root = Path.GetFullPath("../../../..");
            File.Delete(root + "/src/App_Data/NORTHWND.db");
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the started
            // site can bind that number, which it gets as PORT.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var info = new ProcessStartInfo("bash", root + "/start") { UseShellExecute = false };
            info.EnvironmentVariables["PORT"] = port.ToString();
            start = Process.Start(info);
            Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) };
            // Polls once a second for up to 120 tries: while nothing listens, GetAsync faults and
            // .Result throws AggregateException, which is swallowed so the loop goes on. A
            // non-success status also keeps it waiting, and after the last try the constructor
            // throws.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (Client.GetAsync("Testing/Index").Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
            throw new TimeoutException();
        }

        public void Dispose()
        {
            // kill with no signal option sends TERM to the bash process, and its exit is then
            // awaited.
            Process.Start("kill", start.Id.ToString()).WaitForExit();
            start.WaitForExit();
        }
    }

    public class SiteTests : IClassFixture<Site>
    {
        HttpClient client;

        public SiteTests(Site site)
        {
            client = site.Client;
        }

        /// <summary>
        /// Fails with the path as message on a non-success status, then parses the body into
        /// Dictionary&lt;string, object&gt; and object[] values, typed dynamic so callers index by
        /// key.
        /// </summary>
        dynamic Get(string path)
        {
            var response = client.GetAsync(path).Result;
            Assert.True(response.IsSuccessStatusCode, path);
            return new JavaScriptSerializer().DeserializeObject(response.Content.ReadAsStringAsync().Result);
        }

        int[] Ids(string query)
        {
            // Small JSON numbers deserialize as int, so the cast holds, and the ids keep the order
            // of the value array.
            return ((object[])Get("odata/Orders?$select=OrderID&" + query)["value"]).Select(o => (int)((dynamic)o)["OrderID"]).ToArray();
        }

        int Create()
        {
            // No OrderID is sent, so the key is assigned on insert and read back from the entity
            // in the response body.
            var order = new StringContent("{\"CustomerID\":\"ALFKI\",\"Freight\":1,\"ShipCity\":\"Berlin\"}", Encoding.UTF8, "application/json");
            dynamic created = new JavaScriptSerializer().DeserializeObject(client.PostAsync("odata/Orders", order).Result.Content.ReadAsStringAsync().Result);
            return created["OrderID"];
        }

        [Fact]
        public void GoalPageShowsGoalOne()
        {
            Assert.Contains("Goal 1", client.GetStringAsync("Testing/Index").Result);
        }

        [Fact]
        public void GoalRuleCheckAnswersOneRuleOrTheBindingErrors()
        {
            var valid = Get("Testing/AddEditGoalRule?RuleType=2&LowRange=1");
            Assert.False(valid["error"]);
            Assert.Single(new JavaScriptSerializer().Deserialize<object[]>(valid["value"]));
            var invalid = Get("Testing/AddEditGoalRule?RuleType=abc");
            Assert.True(invalid["error"]);
            Assert.Equal("[\"The value \\u0027abc\\u0027 is not valid for RuleType.\"]", invalid["value"]);
        }

        [Fact]
        public void HubTellsOnlyTheConnectingClientItsId()
        {
            // The first connection's own notifyConnected was emptied by its connect request, so an
            // empty queue after the second connects shows the second call reached only its caller,
            // not All.
            var first = Get("signalr?hub=MainHub");
            var second = Get("signalr?hub=MainHub");
            var message = Assert.Single(second["Messages"]);
            Assert.Equal("notifyConnected", message["Method"]);
            Assert.Equal(second["ConnectionId"], message["Args"][0]);
            Assert.Empty(Get("signalr?connectionId=" + first["ConnectionId"])["Messages"]);
        }

        [Fact]
        public void OrdersQueryFiltersSortsPagesCountsAndSelects()
        {
            // and binds tighter than or, so this reads (Freight * 2 > 100 and ShipCountry =
            // 'Brazil') or EmployeeID = 9.
            Assert.Equal(new[] { 10250, 10253, 10255 }, Ids("$filter=Freight mul 2 gt 100 and ShipCountry eq 'Brazil' or EmployeeID eq 9"));
            Assert.Equal(new[] { 10250, 10253 }, Ids("$filter=contains(ShipCity,'Jan')"));
            // Skip applies before top: by freight descending, rows two and three come back.
            Assert.Equal(new[] { 10250, 10253 }, Ids("$orderby=Freight desc&$top=2&$skip=1"));
            // $count counts every match, 6, before $top=1 trims value to one row, and $select
            // leaves ShipCity as its only key.
            var counted = Get("odata/Orders?$filter=Freight gt 30&$count=true&$top=1&$select=ShipCity");
            Assert.Equal(6, counted["@odata.count"]);
            Assert.Equal(new[] { "ShipCity" }, counted["value"][0].Keys);
        }

        [Fact]
        public void CreatedOrderIsFound()
        {
            int id = Create();
            Assert.Equal(new[] { id }, Ids("$filter=ShipCity eq 'Berlin' and OrderID eq " + id));
        }

        [Fact]
        public void UpdatedOrderIsStored()
        {
            int id = Create();
            client.PutAsync("odata/Orders(" + id + ")", new StringContent("{\"OrderID\":" + id + ",\"ShipCity\":\"Bonn\"}", Encoding.UTF8, "application/json")).Wait();
            // The filter on Bonn alone expects only this id, so no other row may hold that city.
            Assert.Equal(new[] { id }, Ids("$filter=ShipCity eq 'Bonn'"));
        }

        [Fact]
        public void DeletedOrderIsGoneAndAnUnknownKeyIsNotFound()
        {
            int id = Create();
            Assert.Equal(HttpStatusCode.NoContent, client.DeleteAsync("odata/Orders(" + id + ")").Result.StatusCode);
            Assert.Empty(Ids("$filter=OrderID eq " + id));
            Assert.Equal(HttpStatusCode.NotFound, client.DeleteAsync("odata/Orders(" + id + ")").Result.StatusCode);
        }

        [Theory]
        [InlineData("Excel", "sheet", "xlsx")]
        [InlineData("Pdf", "pdf", "pdf")]
        [InlineData("Word", "document", "docx")]
        public void ExportHoldsTheVisibleColumnsAndTheOrders(string format, string type, string extension)
        {
            // Keys are camelCase; ShipCity is not visible, so each export must leave out its
            // header and values such as Reims while keeping Order ID and order 10255.
            string grid = "{\"columns\":[{\"field\":\"OrderID\",\"headerText\":\"Order ID\"},{\"field\":\"ShipCity\",\"headerText\":\"Ship City\",\"visible\":false}]}";
            var response = client.PostAsync("api/Orders/" + format + "Export", new FormUrlEncodedContent(new Dictionary<string, string> { { "GridModel", grid } })).Result;
            Assert.EndsWith(type, response.Content.Headers.ContentType.MediaType);
            Assert.Equal("Export." + extension, response.Content.Headers.ContentDisposition.FileName);
            var file = response.Content.ReadAsByteArrayAsync().Result;
            // For PDF, the first stream is inflated after skipping 9 bytes, the word stream (6),
            // one line break (1) and the zlib header (2), since DeflateStream reads raw deflate
            // data; xlsx and docx are zip packages, so all their entries are read and joined.
            int start = Encoding.ASCII.GetString(file).IndexOf("stream") + 9;
            string text = format == "Pdf" ? new StreamReader(new DeflateStream(new MemoryStream(file, start, file.Length - start), CompressionMode.Decompress)).ReadToEnd()
                : string.Concat(new ZipArchive(new MemoryStream(file)).Entries.Select(entry => new StreamReader(entry.Open()).ReadToEnd()));
            Assert.Contains("Order ID", text);
            Assert.Contains("10255", text);
            Assert.DoesNotContain("Ship City", text);
            Assert.DoesNotContain("Reims", text);
        }

        [Fact]
        public void PushSendsFiveOrdersToEveryHubClient()
        {
            // Each queue was emptied by its connect request, so the one message left after the
            // push must be refreshData with five orders.
            var ids = new[] { Get("signalr?hub=MainHub")["ConnectionId"], Get("signalr?hub=MainHub")["ConnectionId"] };
            Assert.True(client.PostAsync("api/SignalRTest", null).Result.IsSuccessStatusCode);
            foreach (var id in ids)
            {
                var message = Assert.Single(Get("signalr?connectionId=" + id)["Messages"]);
                Assert.Equal("refreshData", message["Method"]);
                Assert.Equal(5, message["Args"][0].Length);
            }
        }
    }
}

/*
 * Checks each route of the running web service over HTTP, comparing its JSON with the rows the
 * database is seeded with; the tests start nothing, so the service and its database must already
 * be up at localhost port 56841. Most tests fetch a list through GetList and flatten it with
 * Readings or Summaries into one string, so one Assert.Equal checks the values and their order
 * together. All tests share one static HttpClient. PostedUserEntryIsStored adds a Porto row, so
 * the userEntries list may or may not hold it, depending on which tests ran first.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace AirMonit.Tests
{
    // Each route of the service as run.sh starts it, on the rows of seed.sql.
    public class ServiceTests
    {
        /// <summary>
        /// The trailing slash in the base address matters: a relative route such as "AirEntries"
        /// then resolves to /api/AirEntries, while without it the route would replace the api
        /// segment.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://localhost:56841/api/") };

        static async Task<JsonArray> GetList(string route)
        {
            // GetStringAsync throws on a non-success status and AsArray throws when the body is
            // not a JSON array, so either case fails the calling test here.
            return JsonNode.Parse(await Client.GetStringAsync(route)).AsArray();
        }

        // "sensor:value@date" of readings, of alarms' readings or of users' entries
        static string Readings(JsonArray list)
        {
            // Alarms nest their reading under Entry, so that is taken when present; user entries
            // have no CityElementID or ElementValue and fall back to UserID and Temperature, e.g.
            // UserID 8, Temperature 12.25 gives "8:12.25@2017-10-14T09:00:00".
            return string.Join(" ", list.Select(e => e["Entry"] ?? e).Select(e =>
                $"{e["CityElementID"] ?? e["UserID"]}:{e["ElementValue"] ?? e["Temperature"]}@{e["Date"]}"));
        }

        // "date min/avg/max" of hourly or per-date summaries
        static string Summaries(JsonArray list)
        {
            // An hourly row with Date "2017-10-12T10:00:00", Min 20, Avg 24 and Max 30 gives
            // "2017-10-12T10:00:00 20/24/30".
            return string.Join(" ", list.Select(r => $"{r["Date"]} {r["Min"]}/{r["Avg"]}/{r["Max"]}"));
        }

        [Fact]
        public async Task AirEntriesAreEveryReading()
        {
            JsonArray entries = await GetList("AirEntries");

            // entries[0] must be the Leiria reading of 10:05, so this also depends on the order in
            // which the route returns rows.
            Assert.Equal(7, entries.Count);
            Assert.Equal("{\"CityElementID\":1,\"Element\":\"Temperature\",\"ElementValue\":20,\"Date\":\"2017-10-12T10:05:00\",\"City\":\"Leiria\"}",
                entries[0].ToJsonString());
        }

        [Fact]
        public async Task CitiesAreDistinct()
        {
            JsonArray cities = await GetList("cities");

            // Sorting first makes the check independent of the order in which the service returns
            // cities.
            Assert.Equal(new[] { "Leiria", "Lisboa" }, cities.Select(c => (string)c).OrderBy(c => c));
        }

        [Fact]
        public async Task AirEntriesOfACity()
        {
            Assert.Equal("3:30@2017-10-12T10:30:00", Readings(await GetList("AirEntries/cities/Lisboa")));
        }

        [Fact]
        public async Task SensorsAreDistinct()
        {
            JsonArray sensors = await GetList("Sensors");

            Assert.Equal(new[] { "1 Leiria", "2 Leiria", "3 Lisboa", "4 Leiria" },
                sensors.Select(s => $"{s["CityElementID"]} {s["City"]}").OrderBy(s => s));
        }

        [Fact]
        public async Task AirEntryOfASensor()
        {
            // This route returns one object, not a list, so it is parsed without GetList.
            JsonNode entry = JsonNode.Parse(await Client.GetStringAsync("AirEntries/Sensors/3"));

            Assert.Equal("Lisboa", (string)entry["City"]);
            Assert.Equal(30, (int)entry["ElementValue"]);
        }

        // hour 10: 20, 23 and Lisboa's 30, the CO reading left out; the next day's reading left out
        [Fact]
        public async Task DayResumeIsHourlyMinAvgMaxWithATruncatedAvg()
        {
            JsonArray resume = await GetList("ResumeAlarms/date/elements/Temperature?date=2017-10-12");

            // Hour 10 averages (20 + 23 + 30) / 3 = 24.33, which the service gives as 24.
            Assert.Equal("2017-10-12T10:00:00 20/24/30 2017-10-12T11:00:00 25/26/28", Summaries(resume));
        }

        [Fact]
        public async Task DayResumeOfACity()
        {
            JsonArray resume = await GetList("ResumeAlarms/date/elements/Temperature/cities/Leiria?date=2017-10-12");

            // Without Lisboa's 30, hour 10 is 20 and 23: the average 21.5 comes out as 21; hour 11
            // has only Leiria readings and is unchanged.
            Assert.Equal("2017-10-12T10:00:00 20/21/23 2017-10-12T11:00:00 25/26/28", Summaries(resume));
            Assert.All(resume, r => Assert.Equal("Leiria", (string)r["City"]));
        }

        [Fact]
        public async Task ResumeBetweenDatesIsPerDate()
        {
            JsonArray resume = await GetList("ResumeAlarms/date/elements/Temperature/cities/Leiria?dateIn=2017-10-12&dateOut=2017-10-13T23:59:59");

            // dateOut carries 23:59:59 so readings late on the 13th still count; each row's Date
            // is midnight of its day.
            Assert.Equal("2017-10-12T00:00:00 20/24/28 2017-10-13T00:00:00 18/18/18", Summaries(resume));
        }

        [Fact]
        public async Task AlarmsCarryTheirReadingAndRule()
        {
            JsonArray alarms = await GetList("Alarms");

            // Single also requires that exactly one of the five alarms is in Lisboa.
            Assert.Equal(5, alarms.Count);
            JsonNode lisboa = alarms.Single(a => (string)a["Entry"]["City"] == "Lisboa");
            Assert.Equal(30, (int)lisboa["Entry"]["ElementValue"]);
            JsonNode rule = lisboa["Rule"];
            Assert.Equal("Temperature Lisboa > 28", $"{rule["Element"]} {rule["City"]} {rule["Condition"]} {rule["ElementValue"]}");
        }

        [Fact]
        public async Task AlarmsOfACityByDate()
        {
            Assert.Equal("2:5@2017-10-12T10:10:00 1:23@2017-10-12T10:40:00 1:18@2017-10-13T09:00:00 1:17@2017-11-05T08:00:00",
                Readings(await GetList("Alarms/cities/Leiria")));
        }

        [Fact]
        public async Task AlarmsBetweenDatesByDate()
        {
            Assert.Equal("2:5@2017-10-12T10:10:00 3:30@2017-10-12T10:30:00 1:23@2017-10-12T10:40:00",
                Readings(await GetList("Alarms/dates?dateIn=2017-10-12&dateOut=2017-10-12T23:59:59")));
        }

        [Fact]
        public async Task AlarmsOfACityBetweenDates()
        {
            JsonArray alarms = await GetList("Alarms/dates/cities/Leiria?dateIn=2017-10-12&dateOut=2017-10-12T23:59:59");

            Assert.Equal(new[] { 5, 23 }, alarms.Select(a => (int)a["Entry"]["ElementValue"]).OrderBy(v => v));
        }

        [Fact]
        public async Task AlarmsOfAnElementInACityBetweenDatesByDate()
        {
            // Against Alarms/cities/Leiria, 2:5 drops out for its element and 1:17 of 2017-11-05
            // for its date.
            Assert.Equal("1:23@2017-10-12T10:40:00 1:18@2017-10-13T09:00:00",
                Readings(await GetList("Alarms/dates/elements/Temperature/cities/Leiria?dateIn=2017-10-01&dateOut=2017-10-31")));
        }

        [Fact]
        public async Task PostedUserEntryIsStored()
        {
            // Temperature is posted as a string and Date without seconds; the stored entry comes
            // back with the number 21.5 and seconds added.
            StringContent post = new StringContent("{\"UserID\":9,\"Event\":\"Storm\",\"Temperature\":\"21.5\",\"City\":\"Porto\",\"Date\":\"2018-01-18T23:08\"}",
                Encoding.UTF8, "application/json");

            HttpResponseMessage response = await Client.PostAsync("newAlarm", post);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("1", await response.Content.ReadAsStringAsync());
            JsonNode entry = (await GetList("userEntries/cities/Porto")).Single();
            Assert.Equal("{\"UserID\":9,\"Event\":\"Storm\",\"Temperature\":21.5,\"City\":\"Porto\",\"Date\":\"2018-01-18T23:08:00\"}", entry.ToJsonString());
        }

        [Fact]
        public async Task PostWithADateThatDoesNotParseIsABadRequest()
        {
            StringContent post = new StringContent("{\"UserID\":9,\"Event\":\"Storm\",\"Temperature\":\"21.5\",\"City\":\"Porto\",\"Date\":\"tomorrow\"}",
                Encoding.UTF8, "application/json");

            HttpResponseMessage response = await Client.PostAsync("newAlarm", post);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // The service's message text must match exactly; changing its wording breaks this
            // test.
            Assert.Equal("Data passada foi invalida, Exemplo \"Date\":2017-11-18T23:08",
                (string)JsonNode.Parse(await response.Content.ReadAsStringAsync())["Message"]);
        }

        [Fact]
        public async Task UserEntriesAreEveryEntry()
        {
            string entries = Readings(await GetList("userEntries"));

            // Contains rather than Equal lets the list also hold the Porto entry that
            // PostedUserEntryIsStored may have added.
            Assert.Contains("7:15.5@2017-10-12T08:00:00 8:12.25@2017-10-14T09:00:00 7:-1.5@2017-12-20T07:00:00", entries);
        }

        [Fact]
        public async Task UserEntriesOfACity()
        {
            JsonArray entries = await GetList("userEntries/cities/Lisboa");

            Assert.Equal("{\"UserID\":8,\"Event\":\"Fog\",\"Temperature\":12.25,\"City\":\"Lisboa\",\"Date\":\"2017-10-14T09:00:00\"}",
                entries.Single().ToJsonString());
        }

        [Fact]
        public async Task UserEntriesOfACityBetweenDates()
        {
            Assert.Equal("7:15.5@2017-10-12T08:00:00",
                Readings(await GetList("userEntries/dates/cities/Leiria?dateIn=2017-10-01&dateOut=2017-10-31")));
        }

        [Fact]
        public async Task UserEntriesBetweenDates()
        {
            // A dateIn of the 13th leaves out user 7's entry of the 12th, and the dateOut leaves
            // out the one of December.
            Assert.Equal("8:12.25@2017-10-14T09:00:00",
                Readings(await GetList("userEntries/dates?dateIn=2017-10-13&dateOut=2017-10-31")));
        }

        [Theory]
        [InlineData("AirEntries/cities/Faro")]
        [InlineData("Alarms/cities/Faro")]
        [InlineData("userEntries/cities/Faro")]
        [InlineData("ResumeAlarms/date/elements/Temperature/cities/Faro?date=2017-10-12")]
        public async Task ACityWithNoRowsIsAnEmptyList(string route)
        {
            // Each route must answer a city without rows with an empty JSON array; an error status
            // or a null body fails in GetList.
            Assert.Empty(await GetList(route));
        }
    }
}

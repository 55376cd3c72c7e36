/*
 * Serves an HTTP API over three SQL Server tables: sensor readings in AirEntry, triggered alarms
 * in Alarms and user-reported events in UserEntry. Each data action opens its own connection from
 * the shared connectionString field and runs one SQL command. It maps each result row by column
 * name into AlarmClasses objects, then closes the reader before the connection. The summary
 * actions group readings by hour of one day or by calendar day. Failures are handled differently
 * per action: some let the exception escape, some return the rows gathered so far, and some return
 * 400 or 404.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Http;
using AlarmClasses;
using System.Net;
using System.Data;
using System.Configuration;

namespace AirMonit_SERVICE.Controllers
{
    /// <summary>
    /// The connectionString field is read from the connectionBD entry whenever a controller
    /// instance is built, and Web API builds one per request. If that entry is absent,
    /// ConnectionStrings returns null and construction throws before any action runs.
    /// </summary>
    public class ServiceController : ApiController
    {

        //connection
        string connectionString = ConfigurationManager.ConnectionStrings["connectionBD"].ConnectionString;

        // GET: api/AirEntries
        [Route("api/AirEntries")]
        public IEnumerable<AirEntry> GetAllAirEntries()
        {
            List<AirEntry> entries = new List<AirEntry>();
            // The connection is opened outside any try here, so a failed open or a bad row escapes
            // as an unhandled exception, which Web API turns into a 500 response.
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            // Columns are looked up by name with GetOrdinal, so column order in SELECT * does not
            // matter. Each named column must exist, though, and GetString, GetInt32 and
            // GetDateTime throw on a NULL value.
            SqlCommand cmd = new SqlCommand("SELECT * FROM AirEntry", con);
            //ler resultados.
            SqlDataReader sqlData = cmd.ExecuteReader();
            //ler linha a linha
            while (sqlData.Read())
            {
                // GetInt32 does no conversion, so CityElementID and ElementValue must be SQL int
                // columns.
                int idSensor = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                string city = sqlData.GetString(sqlData.GetOrdinal("City"));
                DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));

                // The constructor takes value, then date, then city, which is not the order the
                // columns are read in above.
                AirEntry entry = new AirEntry(idSensor, element, value, date, city);
                entries.Add(entry);
            }
            // The reader is closed before the connection, so the connection is not torn down while
            // a result set is still open on it.
            sqlData.Close();
            con.Close();

            return entries;
        }

        [Route("api/cities")]
        public IEnumerable<string> GetAllCities()
        {
            List<string> cities = new List<string>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            // DISTINCT returns each city once however many readings it has; with no ORDER BY, the
            // order of the list is whatever the server returns.
            SqlCommand cmd = new SqlCommand("SELECT DISTINCT City FROM AirEntry", con);
            //ler resultados.
            SqlDataReader sqlData = cmd.ExecuteReader();
            //ler linha a linha
            while (sqlData.Read())
            {
                string city = sqlData.GetString(sqlData.GetOrdinal("City"));
                cities.Add(city);
            }
            sqlData.Close();
            con.Close();

            return cities;
        }

        [Route("api/AirEntries/cities/{city}")]
        public IEnumerable<AirEntry> GetTableByCity(string city)
        {
            List<AirEntry> entriesByCity = new List<AirEntry>();
            // The try also covers opening the connection, so every failure in this action goes to
            // the catch below.
            try
            {
                SqlConnection con = new SqlConnection(connectionString);
                con.Open();

                // LIKE receives the raw value with no wildcards added, so a plain name matches
                // only that name. A value containing % or _ acts as a pattern, e.g. "L%" returns
                // the rows of every city starting with L.
                SqlCommand cmd = new SqlCommand("SELECT * FROM AirEntry WHERE City LIKE @city", con);
                cmd.Parameters.AddWithValue("city", city);
                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int idSensor = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                    string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                    int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                    string cityValue = sqlData.GetString(sqlData.GetOrdinal("City"));
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));

                    AirEntry entry = new AirEntry(idSensor, element, value, date, cityValue);
                    entriesByCity.Add(entry);
                }
                sqlData.Close();
                con.Close();
                return entriesByCity;
            }
            catch (Exception)
            {

                // A failure returns whatever was collected before it, possibly nothing or only
                // part of the rows, as an ordinary success response.
                return entriesByCity;
            }
        }


        //Buscar a tabela sensores (tabela dedicada aos diferentes sensores que existem na cidade)
        [Route("api/Sensors")]
        public IEnumerable<Sensors> GetAllSensors()
        {
            List<Sensors> sensors = new List<Sensors>();
            try
            {

                SqlConnection con = new SqlConnection(connectionString);
                con.Open();

                // DISTINCT works on the (CityElementID, City) pair. A sensor id that appears with
                // two cities yields two Sensors, while one that always appears with the same city
                // yields one, however many readings it has.
                SqlCommand cmd = new SqlCommand("SELECT DISTINCT CityElementID, City FROM AirEntry", con);
                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int idSensor = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                    string city = sqlData.GetString(sqlData.GetOrdinal("City"));

                    Sensors sensor = new Sensors(idSensor, city);
                    sensors.Add(sensor);
                }
                sqlData.Close();
                con.Close();

                return sensors;
            }
            catch (Exception)
            {
                return sensors;
            }
        }

        [Route("api/AirEntries/Sensors/{id:int}")]
        public IHttpActionResult GetLinha(int id)
        {
            // entry stays null when no row matches, and that null is what gets returned.
            AirEntry entry = null;
            try
            {
                SqlConnection con = new SqlConnection(connectionString);
                con.Open();

                //Procura da pelo id do sensor

                SqlCommand cmd = new SqlCommand("SELECT * FROM AirEntry WHERE CityElementID = @idsensor");
                cmd.Parameters.AddWithValue("idsensor", id);
                cmd.CommandType = CommandType.Text;
                // The command was built without a connection, so it has to be attached here,
                // before ExecuteReader; otherwise ExecuteReader throws InvalidOperationException.
                cmd.Connection = con;
                SqlDataReader sqlData = cmd.ExecuteReader();
                // if rather than while: only the first matching reading is mapped. With no ORDER
                // BY in the query, the server decides which reading comes first.
                if (sqlData.Read())
                {
                    int idSensor = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                    string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                    int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                    string city = sqlData.GetString(sqlData.GetOrdinal("City"));
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));
                    entry = new AirEntry(idSensor, element, value, date, city);
                }
                sqlData.Close();
                con.Close();

                // An id with no readings still gives a 200 response, with a null body rather than
                // NotFound.
                return Ok(entry);

            }
            catch (Exception)
            {
                // Any exception, such as a failed open or a NULL column, becomes 404, so a
                // database error looks the same as an unknown sensor.
                return NotFound();
            }
        }

        /* EXEMPLO de como correr o get de informaçoes do dia eleccionado:
         * http://localhost:56841/api/ResumeAlarms/date/elements/Temperature?date=12/10/2017
         */
        [Route("api/ResumeAlarms/date/elements/{Element}")]
        public IHttpActionResult GetDayResume(string element, DateTime date)
        {
            //date passa a ser a data posta pelo utilizador com a hora 00:00:00

            List<ResumeAlarm> alarms = new List<ResumeAlarm>();
            // The open happens before the try, so a failed open escapes. Failures after it are
            // caught below, which closes the connection.
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            DateTime dateIn, dateOut;
            TimeSpan time = new TimeSpan(00, 00, 00);
            // date.Date drops any time part, so a date sent with a time such as 10:30 still covers
            // the whole day. BETWEEN includes both ends, so the range runs from 00:00:00 to
            // 23:59:59 of that day.
            dateIn = date.Date + time;

            time = new TimeSpan(23, 59, 59);
            dateOut = date.Date + time; //ultima hora é 23último minuto e ultimo segundo



            try
            {
                // Rows are grouped by hour over all cities, so the result has one row for each
                // hour that has readings, between 0 and 24 rows, in no guaranteed order. AVG over
                // the int column ElementValue yields an int with the fraction dropped, e.g.
                // readings 20 and 21 give 20.
                SqlCommand cmd = new SqlCommand("SELECT MIN(ElementValue) MIN, AVG(ElementValue) AVG,MAX(ElementValue) MAX, DATEPART(hour,Date) HOUR FROM AirEntry WHERE Date BETWEEN @dateIn AND @dateOut AND Element LIKE @elem GROUP BY DATEPART(hour, [Date]);", con);
                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);
                cmd.Parameters.AddWithValue("elem", element);
                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    // MIN, MAX and AVG of an int column, and DATEPART, all return int, which is
                    // why GetInt32 fits each alias.
                    int min = sqlData.GetInt32(sqlData.GetOrdinal("MIN"));
                    int avg = sqlData.GetInt32(sqlData.GetOrdinal("AVG"));
                    int max = sqlData.GetInt32(sqlData.GetOrdinal("MAX"));
                    //junta daata selecionada com a hora que foi o registo
                    int hour = sqlData.GetInt32(sqlData.GetOrdinal("HOUR"));
                    // DATEPART gives the hour from 0 to 23, and the summary time is rebuilt from
                    // the requested day plus that hour, e.g. hour 14 gives that day at 14:00:00.
                    time = new TimeSpan(hour, 00, 00);
                    DateTime d = date.Date + time;
                    // The element label is the request value, not a stored one, and city is null
                    // because the rows combine every city.
                    ResumeAlarm alarm = new ResumeAlarm(min, avg, max, element, d, null);

                    alarms.Add(alarm);
                }
                sqlData.Close();
                con.Close();

                return Ok(alarms);
            }
            catch (Exception e)
            {
                con.Close();
                // The whole exception text, including type and stack trace, is sent back as the
                // body of the 400 response.
                return Content(HttpStatusCode.BadRequest, e.ToString());
            }
        }

        /// <summary>
        /// This action has the same route template as GetBetweenResume. Web API chooses between
        /// them by the query parameters present: date selects this one, dateIn and dateOut select
        /// the other.
        /// </summary>
        [Route("api/ResumeAlarms/date/elements/{Element}/cities/{City}")]
        public IEnumerable<ResumeAlarm> GetDayCityResume(string element, string city, DateTime date)
        {

            //date passa a ser a data posta pelo utilizador com a hora 00:00:00
            List<ResumeAlarm> alarms = new List<ResumeAlarm>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            DateTime dateIn, dateOut;
            TimeSpan time = new TimeSpan(00, 00, 00);
            dateIn = date.Date + time;

            time = new TimeSpan(23, 59, 59);
            dateOut = date.Date + time; //ultima hora é 23último minuto e ultimo segundo

            try
            {
                // Same hourly grouping and integer AVG as the all-city summary above, restricted
                // by a LIKE match on city.
                SqlCommand cmd = new SqlCommand("SELECT MIN(ElementValue) MIN, AVG(ElementValue) AVG, MAX(ElementValue) MAX, DATEPART(hour,Date) HOUR FROM AirEntry WHERE Date BETWEEN @dateIn AND @dateOut AND Element LIKE @elem AND City LIKE @city GROUP BY DATEPART(hour, [Date]); ", con);

                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);
                cmd.Parameters.AddWithValue("elem", element);
                cmd.Parameters.AddWithValue("city", city);
                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int min = sqlData.GetInt32(sqlData.GetOrdinal("MIN"));
                    int avg = sqlData.GetInt32(sqlData.GetOrdinal("AVG"));
                    int max = sqlData.GetInt32(sqlData.GetOrdinal("MAX"));
                    //junta daata selecionada com a hora que foi o registo
                    int hour = sqlData.GetInt32(sqlData.GetOrdinal("HOUR"));
                    time = new TimeSpan(hour, 00, 00);
                    DateTime d = date.Date + time;
                    // The city label is the request value, so a pattern such as "B%" becomes the
                    // label of every summary.
                    ResumeAlarm alarm = new ResumeAlarm(min, avg, max, element, d, city);

                    alarms.Add(alarm);
                }
                sqlData.Close();
                con.Close();

                return alarms;
            }
            catch (Exception)
            {

                con.Close();
                // Failures after the open return the summaries gathered so far as a normal
                // success.
                return alarms;
            }
        }



        //EXEMPLO API para pedido de dados entre datas
        //http://localhost:56841/api/ResumeAlarms/date/elements/Temperature/cities/Benfica?dateIn=06/10/2017&dateOut=10/10/2017 <-- exemplo api GET
        [HttpGet]
        [Route("api/ResumeAlarms/date/elements/{Element}/cities/{City}")]
        public IEnumerable<ResumeAlarm> GetBetweenResume(string element, string city, DateTime dateIn, DateTime dateOut)
        {
            List<ResumeAlarm> alarms = new List<ResumeAlarm>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            try
            {
                // Groups by calendar day using CAST(Date AS DATE). dateIn and dateOut are used
                // exactly as given, not widened to whole days, so a dateOut with no time means
                // midnight and only readings at exactly 00:00:00 on that last day are included.
                SqlCommand cmd = new SqlCommand("SELECT MIN(ElementValue) MIN, AVG(ElementValue) AVG, MAX(ElementValue) MAX, CAST(Date AS DATE) Date  FROM AirEntry WHERE Date BETWEEN @dateIn AND @dateOut AND City LIKE @city AND Element LIKE @elem GROUP BY CAST(Date AS DATE);", con);

                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);
                cmd.Parameters.AddWithValue("elem", element);
                cmd.Parameters.AddWithValue("city", city);
                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int min = sqlData.GetInt32(sqlData.GetOrdinal("MIN"));
                    int avg = sqlData.GetInt32(sqlData.GetOrdinal("AVG"));
                    int max = sqlData.GetInt32(sqlData.GetOrdinal("MAX"));
                    // The Date alias here is a SQL date, which GetDateTime reads as midnight of
                    // that day.
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));

                    // The element and city labels come from the request, not from the rows.
                    ResumeAlarm alarm = new ResumeAlarm(min, avg, max, element, date, city);

                    alarms.Add(alarm);
                }
                sqlData.Close();
                con.Close();

                return alarms;
            }
            catch (Exception)
            {
                con.Close();
                return alarms;
            }
        }


        [Route("api/Alarms")]
        public IEnumerable<Alarm> GetAllAlarms()
        {
            List<Alarm> alarms = new List<Alarm>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            // Each Alarms row holds both a reading (CityElementID, Element, ElementValue, City,
            // Date) and rule fields prefixed A_; each row becomes one Alarm pairing an AirEntry
            // with an AlarmRule.
            SqlCommand cmd = new SqlCommand("SELECT * FROM Alarms", con);
            //ler resultados.
            SqlDataReader sqlData = cmd.ExecuteReader();
            //ler linha a linha
            while (sqlData.Read())
            {
                int id = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                string city = sqlData.GetString(sqlData.GetOrdinal("City"));
                DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));
                string a_element = sqlData.GetString(sqlData.GetOrdinal("A_Element"));
                int a_value = sqlData.GetInt32(sqlData.GetOrdinal("A_ElementValue"));
                string a_city = sqlData.GetString(sqlData.GetOrdinal("A_City"));
                string a_condition = sqlData.GetString(sqlData.GetOrdinal("A_Condition"));

                AirEntry aEntry = new AirEntry(id, element, value, date, city);
                // AlarmRule takes element, city, value, condition, which is not the order the A_
                // columns are read in.
                AlarmRule rule = new AlarmRule(a_element, a_city, a_value, a_condition);
                Alarm alarm = new Alarm(aEntry, rule);
                alarms.Add(alarm);
            }
            sqlData.Close();
            con.Close();

            return alarms;
        }

        [Route("api/Alarms/cities/{city}")]
        public IEnumerable<Alarm> GetAlarmsByCity(string city)
        {
            List<Alarm> alarms = new List<Alarm>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            // Unlike most filters in this controller, city is compared with = rather than LIKE,
            // and results are sorted by Date, earliest first. There is no try, so failures escape
            // as 500.
            SqlCommand cmd = new SqlCommand("SELECT * FROM Alarms WHERE city = @city ORDER BY Date", con);

            // Create and prepare an SQL statement.
            cmd.Parameters.AddWithValue("city", city);


            //ler resultados.
            SqlDataReader sqlData = cmd.ExecuteReader();
            //ler linha a linha
            while (sqlData.Read())
            {

                // The City column is not read here; each entry gets the city from the request.
                // Under a collation that ignores case, a request for "leiria" returns rows stored
                // as "Leiria" but labelled "leiria".
                int id = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));
                string a_element = sqlData.GetString(sqlData.GetOrdinal("A_Element"));
                int a_value = sqlData.GetInt32(sqlData.GetOrdinal("A_ElementValue"));
                string a_city = sqlData.GetString(sqlData.GetOrdinal("A_City"));
                string a_condition = sqlData.GetString(sqlData.GetOrdinal("A_Condition"));

                AirEntry aEntry = new AirEntry(id, element, value, date, city);
                AlarmRule rule = new AlarmRule(a_element, a_city, a_value, a_condition);
                Alarm alarm = new Alarm(aEntry, rule);
                alarms.Add(alarm);
            }
            sqlData.Close();
            con.Close();

            return alarms;
        }

        [Route("api/Alarms/dates")]
        public IEnumerable<Alarm> GetAlarmsBetweenDates(DateTime dateIn, DateTime dateOut)
        {
            List<Alarm> alarms = new List<Alarm>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            try
            {
                // Both dates are inclusive and every city is returned, sorted by Date.
                SqlCommand cmd = new SqlCommand("SELECT * FROM Alarms WHERE Date BETWEEN @dateIn AND @dateOut ORDER BY Date;", con);

                // Create and prepare an SQL statement.
                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);

                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int id = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                    string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                    int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                    string cityVal = sqlData.GetString(sqlData.GetOrdinal("City"));
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));
                    string a_element = sqlData.GetString(sqlData.GetOrdinal("A_Element"));
                    int a_value = sqlData.GetInt32(sqlData.GetOrdinal("A_ElementValue"));
                    string a_city = sqlData.GetString(sqlData.GetOrdinal("A_City"));
                    string a_condition = sqlData.GetString(sqlData.GetOrdinal("A_Condition"));

                    AirEntry aEntry = new AirEntry(id, element, value, date, cityVal);
                    AlarmRule rule = new AlarmRule(a_element, a_city, a_value, a_condition);
                    Alarm alarm = new Alarm(aEntry, rule);
                    alarms.Add(alarm);
                }
                sqlData.Close();
                con.Close();

                return alarms;
            }
            catch (Exception)
            {
                con.Close();
                return alarms;
            }
        }
        [Route("api/Alarms/dates/cities/{City}")]
        public IEnumerable<Alarm> GetAlarmsBetweenDatesByCity(DateTime dateIn, DateTime dateOut, string city)
        {
            List<Alarm> alarms = new List<Alarm>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            try
            {
                // City uses LIKE and there is no ORDER BY, so row order is up to the server.
                SqlCommand cmd = new SqlCommand("SELECT * FROM Alarms WHERE Date BETWEEN @dateIn AND @dateOut AND City LIKE @city;", con);

                // Create and prepare an SQL statement.
                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);
                cmd.Parameters.AddWithValue("city", city);

                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int id = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                    string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                    int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));
                    string a_element = sqlData.GetString(sqlData.GetOrdinal("A_Element"));
                    int a_value = sqlData.GetInt32(sqlData.GetOrdinal("A_ElementValue"));
                    string a_city = sqlData.GetString(sqlData.GetOrdinal("A_City"));
                    string a_condition = sqlData.GetString(sqlData.GetOrdinal("A_Condition"));

                    // As in GetAlarmsByCity, the entry's city is the request value, which here may
                    // be a LIKE pattern.
                    AirEntry aEntry = new AirEntry(id, element, value, date, city);
                    AlarmRule rule = new AlarmRule(a_element, a_city, a_value, a_condition);
                    Alarm alarm = new Alarm(aEntry, rule);
                    alarms.Add(alarm);
                }
                sqlData.Close();
                con.Close();

                return alarms;
            }
            catch (Exception)
            {
                con.Close();
                return alarms;
            }
        }
        [Route("api/Alarms/dates/elements/{elem}/cities/{City}")]
        public IEnumerable<Alarm> GetElementAlarmsBetweenDatesByCity(DateTime dateIn, DateTime dateOut, string elem, string city)
        {
            List<Alarm> alarms = new List<Alarm>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            try
            {
                // Element and city must match exactly, and results are sorted by Date. This action
                // reads the City column, so entries carry the stored city.
                SqlCommand cmd = new SqlCommand("SELECT * FROM Alarms WHERE Date BETWEEN @dateIn AND @dateOut AND Element = @elem AND City = @city ORDER BY Date;", con);

                // Create and prepare an SQL statement.
                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);
                cmd.Parameters.AddWithValue("elem", elem);
                cmd.Parameters.AddWithValue("city", city);

                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int id = sqlData.GetInt32(sqlData.GetOrdinal("CityElementID"));
                    string element = sqlData.GetString(sqlData.GetOrdinal("Element"));
                    int value = sqlData.GetInt32(sqlData.GetOrdinal("ElementValue"));
                    string cityVal = sqlData.GetString(sqlData.GetOrdinal("City"));
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));
                    string a_element = sqlData.GetString(sqlData.GetOrdinal("A_Element"));
                    int a_value = sqlData.GetInt32(sqlData.GetOrdinal("A_ElementValue"));
                    string a_city = sqlData.GetString(sqlData.GetOrdinal("A_City"));
                    string a_condition = sqlData.GetString(sqlData.GetOrdinal("A_Condition"));

                    AirEntry aEntry = new AirEntry(id, element, value, date, cityVal);
                    AlarmRule rule = new AlarmRule(a_element, a_city, a_value, a_condition);
                    Alarm alarm = new Alarm(aEntry, rule);
                    alarms.Add(alarm);
                }
                sqlData.Close();
                con.Close();

                return alarms;
            }
            catch (Exception)
            {
                con.Close();
                return alarms;
            }
        }



        // GET: api/Service/5
        public string Get(int id)
        {
            // This action has no Route attribute, so it is reached through the DefaultApi
            // template, e.g. api/Service/5, and returns the same string for any id.
            return "value";
        }


        /// <summary>
        /// The Post prefix makes Web API treat this action as POST, and the UserPost parameter, a
        /// complex type, is bound from the request body.
        /// </summary>
        [Route("api/newAlarm")]
        public IHttpActionResult PostUserAlarm(UserPost post)
        {
            SqlConnection con = new SqlConnection(connectionString);
            // The connection is opened before the date is checked, which is why the rejection path
            // must close it first.
            con.Open();

            DateTime date;
            //apenas aceita IS0 8601 
            try
            {
                //Date passada por parametro
                date = Convert.ToDateTime(post.Date);
            }
            catch (Exception)
            {
                con.Close();
                return BadRequest("Data passada foi invalida, Exemplo \"Date\":2017-11-18T23:08");
            }


            try
            {
                // Temperature is sent as a string parameter and SQL Server must convert it to the
                // decimal column read back by the user-entry getters, so a non-numeric value fails
                // here. A null UserPost property leaves its parameter without a value, and
                // ExecuteNonQuery then throws; both cases reach the catch.
                SqlCommand cmd = new SqlCommand("INSERT INTO UserEntry (UserID,Event,Temperature,City,Date) VALUES (@UserID,@Event,@Temperature,@City,@Date)", con);

                cmd.Parameters.AddWithValue("UserID", post.UserID);
                cmd.Parameters.AddWithValue("Event", post.Event);
                cmd.Parameters.AddWithValue("Temperature", post.Temperature);
                cmd.Parameters.AddWithValue("City", post.City);
                cmd.Parameters.AddWithValue("Date", date);
                cmd.CommandType = CommandType.Text;

                // ExecuteNonQuery returns the number of rows affected, which is 1 for this
                // single-row INSERT; that count is the body of the 200 response.
                int hasInserted = cmd.ExecuteNonQuery();

                con.Close();
                return Ok(hasInserted);
            }
            catch (Exception e)
            {
                con.Close();
                // Only the exception message is appended here, unlike GetDayResume, which returns
                // the full exception text.
                return BadRequest("Ocorreu um erro ao inserir o alarme, verifique o tipo de dados que está a inserir " + e.Message);
            }
        }


        // PUT: api/Service/5
        public void Put(int id, [FromBody]string value)
        {

        }

        // DELETE: api/Service/5
        public void Delete(int id)
        {
        }

        [Route("api/userEntries")]
        public IEnumerable<UserEntry> GetAllUserEntries()
        {
            List<UserEntry> entries = new List<UserEntry>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            // No try: a failed open or a NULL column escapes as a 500 response.
            SqlCommand cmd = new SqlCommand("SELECT * FROM UserEntry", con);
            //ler resultados.
            SqlDataReader sqlData = cmd.ExecuteReader();
            //ler linha a linha
            while (sqlData.Read())
            {
                int userID = sqlData.GetInt32(sqlData.GetOrdinal("UserID"));
                string eventType = sqlData.GetString(sqlData.GetOrdinal("Event"));
                // Temperature is stored as decimal and converted to double for UserEntry, so
                // values with more digits than a double holds are rounded.
                decimal value = sqlData.GetDecimal(sqlData.GetOrdinal("Temperature"));
                string city = sqlData.GetString(sqlData.GetOrdinal("City"));
                DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));

                UserEntry entry = new UserEntry(userID, eventType, Convert.ToDouble(value), city, date);
                entries.Add(entry);
            }
            sqlData.Close();
            con.Close();

            return entries;
        }

        [Route("api/userEntries/cities/{city}")]
        public IEnumerable<UserEntry> GetUserEntriesByCity(string city)
        {
            List<UserEntry> entriesByCity = new List<UserEntry>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            // City is matched with = here, while the date-range variant below uses LIKE.
            SqlCommand cmd = new SqlCommand("SELECT * FROM UserEntry WHERE city = @city", con);
            cmd.Parameters.AddWithValue("city", city);
            //ler resultados.
            SqlDataReader sqlData = cmd.ExecuteReader();
            //ler linha a linha
            while (sqlData.Read())
            {
                int userID = sqlData.GetInt32(sqlData.GetOrdinal("UserID"));
                string eventType = sqlData.GetString(sqlData.GetOrdinal("Event"));
                decimal value = sqlData.GetDecimal(sqlData.GetOrdinal("Temperature"));
                string cityValue = sqlData.GetString(sqlData.GetOrdinal("City"));
                DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));

                UserEntry entry = new UserEntry(userID, eventType, Convert.ToDouble(value), cityValue, date);
                entriesByCity.Add(entry);
            }
            sqlData.Close();
            con.Close();

            return entriesByCity;
        }

        [Route("api/userEntries/dates/cities/{City}")]
        public IEnumerable<UserEntry> GetEventsBetweenDatesByCity(DateTime dateIn, DateTime dateOut, string city)
        {
            List<UserEntry> events = new List<UserEntry>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            try
            {
                // Both dates are inclusive, city uses LIKE, and there is no ORDER BY. Failures
                // after the open return the events gathered so far.
                SqlCommand cmd = new SqlCommand("SELECT * FROM UserEntry WHERE Date BETWEEN @dateIn AND @dateOut AND City LIKE @city;", con);

                // Create and prepare an SQL statement.
                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);
                cmd.Parameters.AddWithValue("city", city);

                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int userID = sqlData.GetInt32(sqlData.GetOrdinal("UserID"));
                    string eventType = sqlData.GetString(sqlData.GetOrdinal("Event"));
                    decimal value = sqlData.GetDecimal(sqlData.GetOrdinal("Temperature"));
                    string cityVal = sqlData.GetString(sqlData.GetOrdinal("City"));
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));

                    UserEntry entry = new UserEntry(userID, eventType, Convert.ToDouble(value), cityVal, date);
                    events.Add(entry);
                }
                sqlData.Close();
                con.Close();

                return events;
            }
            catch (Exception)
            {
                con.Close();
                return events;
            }
        }

        [Route("api/userEntries/dates")]
        public IEnumerable<UserEntry> GetEventsBetweenDates(DateTime dateIn, DateTime dateOut)
        {
            List<UserEntry> events = new List<UserEntry>();
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();

            try
            {
                // The date range is inclusive and covers every city; failures after the open
                // return the events gathered so far.
                SqlCommand cmd = new SqlCommand("SELECT * FROM UserEntry WHERE Date BETWEEN @dateIn AND @dateOut;", con);

                // Create and prepare an SQL statement.
                cmd.Parameters.AddWithValue("dateIn", dateIn);
                cmd.Parameters.AddWithValue("dateOut", dateOut);

                //ler resultados.
                SqlDataReader sqlData = cmd.ExecuteReader();
                //ler linha a linha
                while (sqlData.Read())
                {
                    int userID = sqlData.GetInt32(sqlData.GetOrdinal("UserID"));
                    string eventType = sqlData.GetString(sqlData.GetOrdinal("Event"));
                    decimal value = sqlData.GetDecimal(sqlData.GetOrdinal("Temperature"));
                    string city = sqlData.GetString(sqlData.GetOrdinal("City"));
                    DateTime date = sqlData.GetDateTime(sqlData.GetOrdinal("Date"));

                    UserEntry entry = new UserEntry(userID, eventType, Convert.ToDouble(value), city, date);
                    events.Add(entry);
                }
                sqlData.Close();
                con.Close();

                return events;
            }
            catch (Exception)
            {
                con.Close();
                return events;
            }
        }
    }
}

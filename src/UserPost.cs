/*
 * Body of the api/newAlarm request; Temperature and Date arrive as strings and are converted
 * during the insert.
 */
using System.Web;

namespace AirMonit_SERVICE
{
    public class UserPost
    {
        public int UserID { get; set; }
        public string Temperature { get; set; }
        public string City { get; set; }
        public string Date { get; set; }
        public string Event { get; set; }
    }
}

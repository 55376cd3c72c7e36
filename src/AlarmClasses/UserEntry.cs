/*
 * Holds one user-reported entry: user id, event text, temperature as a double rather than
 * AirEntry's integer value, city and date; the constructor's eventType fills Event.
 */
using System;

namespace AlarmClasses
{
    public class UserEntry
    {
        public int UserID { get; set; }
        public string Event { get; set; }
        public double Temperature { get; set; }
        public string City { get; set; }
        public DateTime Date { get; set; }

        public UserEntry(int userID, string eventType, double temperature, string city, DateTime date)
        {
            UserID = userID;
            Event = eventType;
            Temperature = temperature;
            City = city;
            Date = date;
        }
    }
}

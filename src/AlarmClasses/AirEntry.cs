/*
 * Holds one sensor reading: its sensor id, element name, integer value, time and city, with a
 * constructor that sets all five properties in that order.
 */
using System;

namespace AlarmClasses
{
    public class AirEntry
    {
        public int CityElementID { get; set; }
        public string Element { get; set; }
        public int ElementValue { get; set; }
        public DateTime Date { get; set; }
        public string City { get; set; }

        public AirEntry(int cityElementID, string element, int elementValue, DateTime date, string city)
        {
            CityElementID = cityElementID;
            Element = element;
            ElementValue = elementValue;
            Date = date;
            City = city;
        }
    }
}

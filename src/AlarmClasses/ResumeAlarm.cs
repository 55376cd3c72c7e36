/*
 * Holds one summary: the integer minimum, average and maximum of an element's values for one date
 * or hour, with its city; the constructor sets every property.
 */
using System;

namespace AlarmClasses
{
    public class ResumeAlarm
    {
        public int Min { get; set; }
        public int Avg { get; set; }
        public int Max { get; set; }
        public string Element { get; set; }
        public DateTime Date { get; set; }
        public string City { get; set; }

        public ResumeAlarm(int min, int avg, int max, string element, DateTime date, string city)
        {
            Min = min;
            Avg = avg;
            Max = max;
            Element = element;
            Date = date;
            City = city;
        }
    }
}

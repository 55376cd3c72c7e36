/*
 * Holds a sensor's id and its city, both set by the constructor.
 */
namespace AlarmClasses
{
    public class Sensors
    {
        public int CityElementID { get; set; }
        public string City { get; set; }

        public Sensors(int cityElementID, string city)
        {
            CityElementID = cityElementID;
            City = city;
        }
    }
}

/*
 * Holds a rule: element, city, an integer threshold and a condition text such as ">"; the
 * constructor stores them, and nothing here evaluates the condition.
 */
namespace AlarmClasses
{
    public class AlarmRule
    {
        public string Element { get; set; }
        public string City { get; set; }
        public int ElementValue { get; set; }
        public string Condition { get; set; }

        public AlarmRule(string element, string city, int elementValue, string condition)
        {
            Element = element;
            City = city;
            ElementValue = elementValue;
            Condition = condition;
        }
    }
}

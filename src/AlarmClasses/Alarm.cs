/*
 * Pairs one reading with one rule; the constructor stores both references as given.
 */
namespace AlarmClasses
{
    public class Alarm
    {
        public AirEntry Entry { get; set; }
        public AlarmRule Rule { get; set; }

        public Alarm(AirEntry entry, AlarmRule rule)
        {
            Entry = entry;
            Rule = rule;
        }
    }
}

/*
 * Event carrying a window name, given at construction and never changed afterwards.
 */
namespace Analytics.Events.Common
{
    public class CloseWindowEvent : IEvent
    {
        public string Name { get; }

        public CloseWindowEvent(string name)
        {
            Name = name;
        }
    }
}

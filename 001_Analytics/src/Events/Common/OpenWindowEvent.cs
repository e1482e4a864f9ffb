/*
 * Event carrying a window name, set once in its constructor.
 */
namespace Analytics.Events.Common
{
    public class OpenWindowEvent : IEvent
    {
        public string Name { get; }

        public OpenWindowEvent(string name)
        {
            Name = name;
        }
    }
}

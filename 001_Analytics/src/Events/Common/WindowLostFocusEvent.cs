/*
 * Event carrying the name of a window, stored unchanged from the constructor.
 */
namespace Analytics.Events.Common
{
    public class WindowLostFocusEvent : IEvent
    {
        public string WindowName { get; }

        public WindowLostFocusEvent(string windowName)
        {
            WindowName = windowName;
        }
    }
}

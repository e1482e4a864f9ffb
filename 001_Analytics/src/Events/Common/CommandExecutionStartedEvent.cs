/*
 * Event holding one command name set in the constructor; not a GoogleAnalyticsEvent.
 */
namespace Analytics.Events.Common
{
    public class CommandExecutionStartedEvent : IEvent
    {
        public string CommandName { get; }

        public CommandExecutionStartedEvent(string commandName)
        {
            CommandName = commandName;
        }
    }
}

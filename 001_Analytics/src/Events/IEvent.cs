namespace Analytics.Events
{
    /// <summary>
    /// Anything that can be handed to the analytics senders.
    /// </summary>
    public interface IEvent
    {
    }
}

namespace ProductUpdater.Model
{
    /// <summary>
    /// The state of the user's subscriptions, as the users service reports it.
    /// </summary>
    public enum SubscriptionsState
    {
        Unknown,
        None,
        Active,
        Cancelled
    }
}

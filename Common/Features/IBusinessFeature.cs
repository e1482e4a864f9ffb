namespace Common.Features
{
    /// <summary>
    /// A business condition the host evaluates, such as whether the discount offer may be shown.
    /// </summary>
    public interface IBusinessFeature
    {
        bool IsApplicable();
    }
}

namespace ProductUpdater.Services
{
    public interface IProductActivationDetector
    {
        /// <summary>Whether a product (a pack or a key) is activated on this machine.</summary>
        bool IsActivated();
    }
}

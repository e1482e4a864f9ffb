/*
 * Reports that a key was activated, and is given the key itself.
 */
namespace Monetization.Services.AnalyticsSenders
{
    public interface IKeyActivationStatisticsSender
    {
        void SendKeyActivation(string key);
    }
}

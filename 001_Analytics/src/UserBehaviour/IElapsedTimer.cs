/*
 * Timer contract: restart with StartNew, then read elapsed milliseconds as a long.
 */
namespace Analytics.UserBehaviour
{
    public interface IElapsedTimer
    {
        void StartNew();

        long GetElapsedMillis();
    }
}

/*
 * The backend environments a program can talk to: production or staging.
 */
namespace Common.Tools
{
    public enum ApplicationEnvironment
    {
        Production,
        Staging
    }
}

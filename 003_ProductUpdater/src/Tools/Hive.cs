/*
 * Registry root a Regedit opens under; HKCU holds the per-user application keys.
 */
namespace ProductUpdater.Tools
{
    public enum Hive
    {
        HKCU,
        HKLM
    }
}

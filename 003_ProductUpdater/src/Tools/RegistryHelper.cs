namespace ProductUpdater.Tools
{
    /// <summary>
    /// Reads the converter's flags from HKCU\Software\Dravoto\DravotoVideoConverter.
    /// </summary>
    public class RegistryHelper
    {
        private readonly IRegedit _converterKey = new Regedit(Hive.HKCU, @"Software\Dravoto\DravotoVideoConverter");

        /// <summary>Whether the flag is set (a DWORD 1 or the string "True").</summary>
        public bool IsFlagSet(string name)
        {
            using (IReadonlyRegistrySession session = _converterKey.OpenReadonlySession())
            {
                return session.GetValue(name, false);
            }
        }
    }
}

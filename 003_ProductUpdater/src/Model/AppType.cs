namespace ProductUpdater.Model
{
    /// <summary>
    /// An application of the suite; each name is also the name of its key under HKCU\Software\Dravoto.
    /// </summary>
    public enum AppType
    {
        DravotoVideoConverter,
        DravotoVideoDownloader
    }
}

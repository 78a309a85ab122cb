namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Hints of the coordination requests the desktop and the modules send.
    /// </summary>
    public enum CoordinateOptions
    {
        Unknown,
        GetName,
        GetQueryObject,
        GetPriorYearSettingsOptions,
        DesktopNeedData,
        GetDocumentTracking
    }
}

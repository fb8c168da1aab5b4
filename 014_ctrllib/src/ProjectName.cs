namespace ctrllib
{
    /// <summary>
    /// The names of the applications built on these windows, for CustomChromeWindow.ApplicationName.
    /// </summary>
    public static class ProjectName
    {
        public const string INTEL_OVERCLOCKING_UTILITY = "Intel Overclocking Utility";
    }
}

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    /// <summary>
    /// Where an environment check stands; NotChecked until it first runs.
    /// </summary>
    public enum CheckStatus
    {
        NotChecked,
        Passed,
        HasIssues,
        Optimizing,
        Optimized,
        HaveChecked
    }
}

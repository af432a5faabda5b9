namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// Build choices of the app.
    /// </summary>
    public static class CompilationOptions
    {
        /// <summary>
        /// Spots open in the 2022 surfometer (PageSurfometerWaw) rather than the older page.
        /// </summary>
        public static readonly bool HasSurfometer2022 = true;
    }
}

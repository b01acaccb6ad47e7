namespace MainApp
{
    using System;
    using System.Linq;

    /// <summary>
    /// Switches given on the command line; App reads them at startup.
    /// </summary>
    public static class AppArgs
    {
        /// <summary>
        /// "-linear" (or "/linear") shows the linearisation tab of the PI-001 forms.
        /// </summary>
        public static bool IsLinearEnabled { get; set; }

        public static void Parse(string[] args)
        {
            IsLinearEnabled = args.Any(a => a.TrimStart('-', '/').Equals("linear", StringComparison.OrdinalIgnoreCase));
        }
    }
}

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

        /// <summary>
        /// "-update=&lt;address&gt;" (or "/update=") is the apps.json that the update check reads.
        /// </summary>
        public static string UpdateAddress { get; set; } = "https://updates.example/UpdateCheckerJson/apps.json";

        public static void Parse(string[] args)
        {
            IsLinearEnabled = args.Any(a => a.TrimStart('-', '/').Equals("linear", StringComparison.OrdinalIgnoreCase));
            var update = args.Select(a => a.TrimStart('-', '/')).FirstOrDefault(a => a.StartsWith("update=", StringComparison.OrdinalIgnoreCase));
            if (update != null) UpdateAddress = update.Substring("update=".Length);
        }
    }
}

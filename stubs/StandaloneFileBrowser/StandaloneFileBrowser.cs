// Stand-in for the StandaloneFileBrowser asset (SFB): a file dialog whose answer the host supplies;
// no answer means the dialog was cancelled.
namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>Set by the host: the path the user picks in the next dialog (null: cancelled).</summary>
        public static string NextChosenPath;

        static string Take() { var p = NextChosenPath; NextChosenPath = null; return p; }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            var p = Take();
            return p == null ? new string[0] : new[] { p };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Take() ?? "";
    }
}

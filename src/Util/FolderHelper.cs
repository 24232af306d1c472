/*
 * Shows a folder picker rooted at the given special folder, Desktop by default, and returns the
 * chosen path, or null unless the dialog ends with OK.
 */
namespace MileLio.Commons.UI.Util
{
    using System;
    using System.Windows.Forms;

    public static class FolderHelper
    {
        public static string GetFolderBrowserSelectedPath(string description, Environment.SpecialFolder specialFolder = Environment.SpecialFolder.Desktop)
        {
            var sfd = new FolderBrowserDialog
            {
                RootFolder = specialFolder,
                Description = description
            };
            return (sfd.ShowDialog() == DialogResult.OK) ? sfd.SelectedPath : null;
        }
    }
}

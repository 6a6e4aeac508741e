using System;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Ixvira.SmartRevit.Utils
{
    /// <summary>
    /// Windows Forms message boxes titled with the dock's name. They need neither the dock page
    /// nor its modal presenter, so they also work while Revit shuts down. A box that cannot be
    /// shown is skipped silently.
    /// </summary>
    public static class MessageBoxUtils
    {
        public static void ShowErrorMessage(string message)
        {
            try
            {
                MessageBox.Show(message, GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch
            {
            }
        }

        /// <summary>
        /// True only when the user answers Yes; false as well when the box cannot be shown.
        /// </summary>
        public static bool ShowYesNoMessage(string message)
        {
            try
            {
                return MessageBox.Show(message, GetTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            catch
            {
            }
            return false;
        }

        public static void ShowInfoMessage(string message)
        {
            try
            {
                MessageBox.Show(message, GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch
            {
            }
        }

        private static string GetTitle()
        {
            try
            {
                return Ac.Mui.Localization.GetString("labelTOOLS4BIMDock");
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}

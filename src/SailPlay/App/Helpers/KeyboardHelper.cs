using System.Windows;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Helpers
{
    public static class KeyboardHelper
    {
        /// <summary>
        /// Shows the host's on-screen keyboard while the plugin window is hidden.
        /// </summary>
        /// <returns>What was typed.</returns>
        public static string ShowKeyboard(IViewManager viewManager, Window window, string title, string text, int maxLength)
        {
            window.Hide();
            try
            {
                return viewManager.ShowKeyboard(title, text, maxLength);
            }
            finally
            {
                window.Show();
            }
        }
    }
}

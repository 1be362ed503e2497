using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Представление модели.
    /// </summary>
    internal class ViewModel
    {
        public Window Window { get; set; }
    }
}

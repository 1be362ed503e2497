using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Базовая модель окна.
    /// </summary>
    internal abstract class BaseModel : INotifyPropertyChanged
    {
        private bool _isLoading;

        private string _loadingMessage;

        private ViewModel _viewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Идёт ли длительная операция.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Сообщение во время длительной операции.
        /// </summary>
        public string LoadingMessage
        {
            get => _loadingMessage;
            set
            {
                _loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// Представление модели. Created on first use, so the model runs without WPF until a window is set.
        /// </summary>
        public ViewModel ViewModel => _viewModel ?? (_viewModel = new ViewModel());

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetLoadingMessage(string message)
        {
            LoadingMessage = message;
        }

        /// <summary>
        /// Runs the action off the UI thread with IsLoading set meanwhile; what it throws is logged.
        /// </summary>
        protected void RunLoadingOperation(Action action)
        {
            IsLoading = true;
            Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    Log.Error(exception, exception.Message);
                }
                finally
                {
                    LoadingMessage = string.Empty;
                    IsLoading = false;
                }
            });
        }
    }
}

/*
 * A window that opens the preference windows for an order. Generator builds it with the order's
 * id, the host's services and an error handler, and it hands all four on unchanged to the
 * AnonymousPreferencesView it opens.
 */
using System;
using System.Windows;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Окно выбора типа предпочтения.
    /// </summary>
    public partial class ActionSelectorView : Window
    {
        private Guid _orderId;

        private IViewManager _viewManager;

        private Action<Exception> _onError;

        private IOperationService _operationService;

        public ActionSelectorView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// The fields are set by the object initializer after the constructor has run, so they are
        /// still unset while InitializeComponent runs.
        /// </summary>
        public static ActionSelectorView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            return new ActionSelectorView
            {
                _orderId = orderId,
                _viewManager = viewManager,
                _onError = onError,
                _operationService = operationService
            };
        }

        private void OnAnonymousPreferencesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The next window is opened before this one closes; if opening it throws, this
                // window stays open and the error goes to the handler.
                PluginContext.ViewSession.ShowView(() => AnonymousPreferencesView.Generator(_orderId, _viewManager, _onError, _operationService));
                Close();
            }
            catch (Exception exception)
            {
                _onError(exception);
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

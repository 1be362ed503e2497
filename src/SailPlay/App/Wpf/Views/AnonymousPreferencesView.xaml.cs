/*
 * The add-preferences window for a client who isn't signed in. Generator builds its model with the
 * order, the host's services and the preference product from settings. The window then binds to
 * that model, wires its three commands to it, and passes scanner input and the keyboard, clear and
 * back clicks on to it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Окно "Добавление предпочтений" для не авторизованных клиентов.
    /// </summary>
    public partial class AnonymousPreferencesView : Window
    {
        private readonly AnonymousPreferencesModel _model;

        /// <summary>
        /// Символы, введённые сканером вне текстового поля.
        /// </summary>
        private readonly StringBuilder _scanned = new StringBuilder();

        private AnonymousPreferencesView(AnonymousPreferencesModel model)
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);

            _model = model;
            // The model reaches this window through its ViewModel, and it is given the window
            // before any binding.
            _model.ViewModel.Window = this;
            DataContext = _model;

            ActivateButton.Command = new RelayCommand(_ => _model.Activate(), _ => _model.CanPromocodeActivate());
            // The predicate checks the parameter's type because WPF can ask CanExecute before a
            // gift button's ProductId, and so its Guid parameter, has been set.
            GiftPanel.AddProductCommand = new RelayCommand(id => _model.AddProduct((Guid)id), id => id is Guid productId && _model.CanAddProduct(productId));
            ContinueButton.Command = new RelayCommand(_ => _model.ToOrder(), _ => _model.CanContinue());
        }

        public static AnonymousPreferencesView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            return new AnonymousPreferencesView(new AnonymousPreferencesModel(orderId, viewManager, onError, operationService)
            {
                ProductId = PluginContext.Settings.PreferenceProductId
            });
        }

        /// <summary>
        /// A scanner types its value and then Enter; text fields take their own input.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Each character is buffered until a carriage return, which hands the whole string to
            // the model and empties the buffer; for example "ABC" and then Enter gives
            // OnBarcodeScanned("ABC").
            if (e.Text != "\r")
            {
                _scanned.Append(e.Text);
                return;
            }

            _model.OnBarcodeScanned(_scanned.ToString());
            _scanned.Clear();
        }

        private void OnKeyboardClick(object sender, RoutedEventArgs e)
        {
            _model.ShowPromocodeKeyboard();
        }

        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            _model.ClearingInput();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // The model is told before the window closes.
            _model.GoToBackPopUp();
            Close();
        }
    }
}

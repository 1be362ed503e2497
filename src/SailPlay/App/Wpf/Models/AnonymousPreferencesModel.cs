/*
 * Backs a window where an order without an authorized client can have a promocode or a scanned
 * bonus link applied, and where a preference product can be added. The constructor first empties
 * the notification panel, then checks the order for a premium client ID, and then checks for a
 * promocode already stored on the order. A promocode arrives by on-screen keyboard, by typed text
 * containing a newline, or by barcode scan. PromocodeActivate checks it through PromocodeHelper
 * and writes it to the order through the operation service. Every order access fetches the order
 * again by _orderId, and the bound properties drive the notification panel and the CanContinue and
 * CanPromocodeActivate checks.
 */
using System;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Controls.NotificationBar;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Модель окна "Добавление предпочтений" для не авторизованных клиентов.
    /// </summary>
    internal class AnonymousPreferencesModel : BaseModel
    {
        /// <summary>
        /// Интерфейс операции.
        /// </summary>
        private readonly IOperationService _operationService;

        /// <summary>
        /// ID заказа.
        /// </summary>
        private readonly Guid _orderId;

        /// <summary>
        /// Интерфейс управления окнами определенных плагином типов.
        /// </summary>
        private readonly IViewManager _viewManager;

        /// <summary>
        /// Действие при возникновении ошибки.
        /// </summary>
        private readonly Action<Exception> _onError;

        /// <summary>
        /// Введенный промокод.
        /// </summary>
        private string _promocode = string.Empty;

        /// <summary>
        /// Активирован ли введенный промокод.
        /// </summary>
        private bool _isPromocodeActivated;

        /// <summary>
        /// Set when a value containing a newline reaches the Promocode setter; the next assignment
        /// to Promocode is then handled as the clearing branch and resets this flag.
        /// </summary>
        private bool _clear;

        /// <summary>
        /// Статус введенного промокода.
        /// </summary>
        private PromocodeHelper.PromocodeStatus _promocodeStatus;

        /// <summary>
        /// Тип уведомления (панели уведомлений).
        /// </summary>
        private NotificationType _notificationType;

        /// <summary>
        /// Заголовок уведомления.
        /// </summary>
        private string _notificationTitle;

        /// <summary>
        /// Описание уведомления.
        /// </summary>
        private string _notificationText;

        /// <summary>
        /// ID добавляемого предпочтения.
        /// </summary>
        private Guid? _productId;

        /// <summary>
        /// Статус промокода.
        /// </summary>
        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => _promocodeStatus;
            set
            {
                // Always raises the change notification, even if the value is unchanged, so
                // bindings that depend on the status are refreshed on every assignment.
                _promocodeStatus = value;
                OnPropertyChanged(nameof(PromocodeStatus));
            }
        }

        /// <summary>
        /// Оформленный промокод.
        /// </summary>
        public string Promocode
        {
            get => _promocode;
            set
            {
                // Clearing branch: it deactivates the code, then removes the old text from the
                // incoming value. For example, with _promocode "ABC" and value "ABCX", the result
                // is "X". If _promocode is null or empty, the length check is false and the field
                // is left as it was.
                if (_clear)
                {
                    IsPromocodeActivated = false;
                    if (_promocode?.Length > 0)
                        _promocode = (value ?? "").Replace(_promocode, string.Empty);
                    _clear = false;
                }
                else if ((value ?? "").Contains("\n"))
                {
                    // The newline-containing value is not stored. Activation runs on the text
                    // already in _promocode, and the next assignment is treated as a clear.
                    _clear = true;
                    Activate();
                }
                else
                {
                    _promocode = value;
                }

                OnPropertyChanged(nameof(Promocode));
            }
        }

        /// <summary>
        /// Активирован ли промокод.
        /// </summary>
        public bool IsPromocodeActivated
        {
            get => _isPromocodeActivated;
            set
            {
                // Only the false case touches the order. It clears the promocode data on every
                // assignment of false, even if the code was already inactive. Setting true writes
                // nothing, so PromocodeActivate saves the code to the order before flipping this
                // flag.
                _isPromocodeActivated = value;

                var order = PluginContext.Operations.GetOrderById(_orderId);

                if (!_isPromocodeActivated)
                    order.ClearPromocodeData(_operationService);

                OnPropertyChanged(nameof(IsPromocodeActivated));
            }
        }

        /// <summary>
        /// Тип уведомления (панели уведомлений).
        /// </summary>
        public NotificationType NotificationType
        {
            get => _notificationType;
            set
            {
                _notificationType = value;
                OnPropertyChanged(nameof(NotificationType));
            }
        }
        
        /// <summary>
        /// Заголовок уведомления.
        /// </summary>
        public string NotificationTitle
        {
            get => _notificationTitle;
            set
            {
                // Raises a change only when the text really differs, unlike NotificationType,
                // which raises on every set.
                if (_notificationTitle != value)
                {
                    _notificationTitle = value;
                    OnPropertyChanged(nameof(NotificationTitle));
                }
            }
        }
        
        /// <summary>
        /// Описание уведомления.
        /// </summary>
        public string NotificationText
        {
            get => _notificationText;
            set
            {
                if (_notificationText != value)
                {
                    _notificationText = value;
                    OnPropertyChanged(nameof(NotificationText));
                }
            }
        }

        /// <summary>
        /// ID добавляемого предпочтения.
        /// </summary>
        public Guid? ProductId
        {
            get => _productId;
            set
            {
                if (_productId != value)
                {
                    _productId = value;
                    OnPropertyChanged(nameof(ProductId));
                }
            }
        }

        /// <summary>
        /// Leaves the services, callbacks and order ID at their defaults; only _promocode starts as
        /// an empty string.
        /// </summary>
        public AnonymousPreferencesModel() { }
        
        public AnonymousPreferencesModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            _orderId = orderGuid;
            _viewManager = viewManager;
            _onError = onError;

            var order = PluginContext.Operations.GetOrderById(orderGuid);

            // Order matters here. The panel starts empty, and the premium check runs first. When a
            // premium client ID exists, its RemovePromocode call stores null as the order's
            // promocode, so CheckOrderPromocode then finds nothing and returns early.
            AddNoneNotification();

            PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;

            CheckOrderMtsPremium(order);

            CheckOrderPromocode(order);
        }
        
        /// <summary>
        /// Отображение экранной клавиатуры для ввода промокода.
        /// </summary>
        public void ShowPromocodeKeyboard()
        {
            try
            {
                // The current text is saved before RemovePromocode empties it and clears the
                // order's promocode data, so the keyboard can open prefilled with it.
                var storedPromocode = Promocode;
                RemovePromocode();
                AddNoneNotification();
                
                var promocode = KeyboardHelper.ShowKeyboard(_viewManager, 
                                                            ViewModel.Window, 
                                                            CultureHelper.GetCultureString("string_enter_promo_code"),
                                                            storedPromocode,
                                                            12);

                // Assigning through the setter means a keyboard result containing a newline starts
                // activation.
                Promocode = promocode;
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Сохранение или очистка введенного промокода.
        /// </summary>
        private void PromocodeActivate()
        {
            var order = PluginContext.Operations.GetOrderById(_orderId);

            // Acts as a toggle. When inactive, it validates the code and saves it to the order,
            // and only on success falls through to activate. When already active, it skips
            // straight to the flip, which clears the order's promocode data through the
            // IsPromocodeActivated setter.
            if (!IsPromocodeActivated)
            {
                var userPhone = order.GetCheckinData()?.UserPhone;
                // A blank phone is turned into null, so the check receives either a real phone or
                // null.
                userPhone = string.IsNullOrWhiteSpace(userPhone) ? null : userPhone;

                SetLoadingMessage(CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));
                PromocodeStatus = PromocodeHelper.CheckPromocode(Promocode, userPhone);

                if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Default)
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));
                    order.SetPromocodeData(Promocode, _operationService);

                    AddInformationNotification(CultureHelper.GetCultureString("string_promo_code_has_been_applied"));
                }
                else
                {
                    AddErrorNotification(CultureHelper.GetCultureString("string_promo_code_not_available_for_use"));
                    // Returning here leaves IsPromocodeActivated false, so a rejected code is
                    // never marked active and never written to the order.
                    return;
                }
            }

            IsPromocodeActivated = !IsPromocodeActivated;
        }

        /// <summary>
        /// Выполнение активации.
        /// </summary>
        public void Activate()
        {
            // PromocodeActivate runs inside the loading operation, so its SetLoadingMessage calls
            // update that operation's message.
            RunLoadingOperation(() => { PromocodeActivate(); });
        }

        /// <summary>
        /// Очистка введенного промокода.
        /// </summary>
        public void ClearingInput()
        {
            RemovePromocode();
        }

        /// <summary>
        /// Переход к окну выбора типа предпочтения.
        /// </summary>
        public void GoToBackPopUp()
        {
            try
            {
                // The selector view gets the same order ID, view manager, error callback and
                // operation service. A failure here is only logged and is not passed to _onError.
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, _viewManager, _onError, _operationService));
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Переход к заказу и закрытие текущего окна.
        /// </summary>
        public void ToOrder()
        {
            // The window is closed through its Dispatcher, because this may be called from a
            // thread other than the window's UI thread. Invoke blocks until the close has run.
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                ViewModel.Window.Close();
            });
        }

        /// <summary>
        /// Метод, выполняемый при сканировании ШК с карты лояльности.
        /// </summary>
        /// <param name="value">Отсканированное значение.</param>
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var order = PluginContext.Operations.GetOrderById(_orderId);

                    // The validator decides the route. A valid bonus link is tried as a premium
                    // subscription, and any other value is treated as a promocode.
                    var validationResult = new BonusLinkValidator().Validate(value);

                    if (validationResult.IsValid)
                    {
                        if (BarcodeScannedHelper.OnBonusLinkScanned(value, order, _operationService, _viewManager))
                        {
                            AddInformationNotification(CultureHelper.GetCultureString("string_premium_applied_successfully"));
                            RemovePromocode();
                            // Disabled makes CanPromocodeActivate return false, which blocks
                            // further promocode entry while the premium link is in place.
                            PromocodeStatus = PromocodeHelper.PromocodeStatus.Disabled;
                        }
                        else
                        {
                            AddErrorNotification(CultureHelper.GetCultureString("string_premium_subscription_not_active"));
                        }
                    }
                    else
                    {
                        RemovePromocode();
                        AddNoneNotification();
                        Promocode = value;

                        // Called directly rather than through Activate, because this code is
                        // already running inside RunLoadingOperation.
                        PromocodeActivate();
                    }

                    // CanContinue depends on PromocodeStatus and the premium ID, both of which may
                    // have changed, so the Continue button's command re-queries it. If the window
                    // or command has another type, the cast throws and the catch below logs it.
                    ViewModel.Window.Dispatcher.Invoke(() => ((RelayCommand) ((AnonymousPreferencesView) ViewModel.Window).ContinueButton.Command).RaiseCanExecuteChanged());
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "An attempt to process the scanned value failed with an error: {ErrorMessage}", exception.Message);
                }
            });
        }

        /// <summary>
        /// Очистка введенного промокода.
        /// </summary>
        public void RemovePromocode()
        {
            // Each step goes through a setter. The IsPromocodeActivated setter already clears the
            // order's promocode data, and the last line then stores null on the order as well.
            Promocode = string.Empty;
            IsPromocodeActivated = false;
            PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;
            PluginContext.Operations.GetOrderById(_orderId).SetPromocodeData(null, _operationService);
        }

        /// <summary>
        /// Проверка на возможность продолжения действия.
        /// </summary>
        /// <returns>Возможность продолжения действия.</returns>
        public bool CanContinue()
        {
            try
            {
                var order = PluginContext.Operations.GetOrderById(_orderId);

                // Continuing is allowed while no code has been rejected (status Default) or once a
                // premium client ID is on the order. A missing order yields false, while any other
                // exception propagates to the caller.
                return PromocodeStatus == PromocodeHelper.PromocodeStatus.Default
                    || order.GetPremiumClientId() != null;
            }
            catch (EntityNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Проверка возможности активации введенного промокода.
        /// </summary>
        /// <returns>Возможна ли активация промокода.</returns>
        public bool CanPromocodeActivate()
        {
            // Needs non-blank text and a status other than Disabled, which is set once a premium
            // link is applied.
            return !string.IsNullOrWhiteSpace(Promocode) && PromocodeStatus != PromocodeHelper.PromocodeStatus.Disabled;
        }

        /// <summary>
        /// Добавление продукта.
        /// </summary>
        public void AddProduct(Guid productId)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var order = PluginContext.Operations.GetOrderById(_orderId);

                    // Any failure while adding the product is only logged, so the caller gets no
                    // error signal.
                    order.AddSailPlayPreferenceProduct(productId, _operationService);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, exception.Message);
                }
            });
        }

        /// <summary>
        /// Проверка возможности добавления продукта.
        /// </summary>
        /// <param name="productId">ID добавляемого продукта.</param>
        /// <returns>Возможно ли добавление продукта.</returns>
        public bool CanAddProduct(Guid productId)
        {
            try
            {
                var product = PluginContext.Operations.TryGetProductById(productId);

                // An unknown product (null) or an inactive one cannot be added, and any exception
                // during the lookup also yields false.
                return !(product is null) && product.IsActive;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Проверка наличия в заказе ID премиального клиента.
        /// </summary>
        /// <param name="order">Заказ.</param>
        private void CheckOrderMtsPremium(IOrder order)
        {
            // A premium client ID takes priority over promocodes. The code is removed and
            // promocode entry is disabled.
            if (order.GetPremiumClientId() != null)
            {
                AddInformationNotification(CultureHelper.GetCultureString("string_premium_applied_successfully"));
                RemovePromocode();
                PromocodeStatus = PromocodeHelper.PromocodeStatus.Disabled;
            }
        }

        /// <summary>
        /// Проверка наличия промокода в заказе.
        /// </summary>
        /// <param name="order">Заказ.</param>
        private void CheckOrderPromocode(IOrder order)
        {
            // Restores a code saved on the order earlier, so reopening the window shows its state.
            var storedPromocode = order.GetPromocodeData();

            if (string.IsNullOrWhiteSpace(storedPromocode)) 
                return;
            
            Promocode = storedPromocode;
            // The earlier blank check means this is always true here, so the status comes from
            // PromocodeHelper.CheckPromocode, called with no phone.
            IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
            PromocodeStatus = IsPromocodeActivated ? PromocodeHelper.CheckPromocode(Promocode, null) : PromocodeHelper.PromocodeStatus.FieldEmpty;

            // Only a Default status shows the "applied" notice. Other statuses leave the panel
            // empty, while the code stays marked active.
            if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Default)
                AddInformationNotification(CultureHelper.GetCultureString("string_promo_code_has_been_applied"));
        }

        /// <summary>
        /// Добавление панели уведомлений об ошибке.
        /// </summary>
        /// <param name="title">Заголовок панели уведомлений.</param>
        /// <param name="text">Описание панели уведомлений.</param>
        private void AddErrorNotification(string title, string text = null)
        {
            // The type is set first, then the title and text. A null text becomes an empty string,
            // so the panel never binds to null.
            NotificationType = NotificationType.Error; 
            NotificationTitle = title;
            NotificationText = text ?? string.Empty;
        }

        /// <summary>
        /// Добавление панели уведомлений об информации.
        /// </summary>
        /// <param name="title">Заголовок панели уведомлений.</param>
        /// <param name="text">Описание панели уведомлений.</param>
        private void AddInformationNotification(string title, string text = null)
        {
            NotificationType = NotificationType.Information;
            NotificationTitle = title;
            NotificationText = text ?? string.Empty;
        }

        /// <summary>
        /// Отображение пустой панели уведомлений.
        /// </summary>
        private void AddNoneNotification()
        {
            // Resets the panel to no notification with empty title and text, and is used before
            // each new attempt so an older message does not linger.
            NotificationType = NotificationType.None;
            NotificationTitle = string.Empty;
            NotificationText = string.Empty;
        }
    }
}

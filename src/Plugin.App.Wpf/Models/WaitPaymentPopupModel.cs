/*
 * Runs a single payment attempt for an order from the waiting popup. The constructor creates the
 * payment through PaymentRestClient. On success it stores the sale token and QR link, starts a
 * lifetime timer, starts background status polling on newer Windows versions, and shows the QR
 * window on a secondary screen. The attempt ends in one of three ways: online confirmation from
 * polling or a manual check, a confirmed offline payment, or a cancel from the button or the
 * lifetime timer. Each way invokes its callback and then OnClose, which disposes state and closes
 * the views. IsClosing and IsPaid are read by the UI, polling tasks and timer callbacks, and once
 * set they stop further work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Awesome.Iiko.ViewSession.Helpers;
using FpsRestClients.Models;
using Plugin.App.Wpf.Enums;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.Models
{
    public class WaitPaymentPopupModel : BaseModel
    {
        #region .Ctor

        /// <summary>
        /// .Ctor
        /// </summary>
        public WaitPaymentPopupModel(IOrder order, decimal paymentSum, IPointOfSale pointOfSale,
            IOperationService operation, IViewManager viewManager, Action onCancel, Action<decimal, string> onOnline, Action<decimal, string> onOffline)
        {
            // Callbacks are stored before CreatePayment runs, because a failed creation invokes
            // _onCancel from inside the constructor.
            _onCancel = onCancel;
            _onOnline = onOnline;
            _onOffline = onOffline;
            // The elapsed-time counter starts before the payment request, so the displayed time
            // includes the creation round trip.
            CreateTimer();
            Order = order;
            PointOfSale = pointOfSale;
            Operation = operation;
            ViewManager = viewManager;
            CheckPaymentPreloaderVisibility = Visibility.Visible;
            CancelPaymentPreloaderVisibility = Visibility.Visible;
            ManualPaymentButtonVisibility = PluginContext.FpsConfig.ManualPayment ? Visibility.Visible : Visibility.Collapsed;
            // Price must be assigned before CreatePayment, which sends it to the service and later
            // passes it to the success callbacks.
            Price = paymentSum;
            // A zero or negative sum is only logged; the payment request is still sent with that
            // value.
            if (Price <= 0)
            {
                PluginContext.Logger.Warning("Pending payment started with zero price or no added payment");
            }
            // Any exception from creation is treated like a failed response: the caller is told to
            // cancel and the popup closes.
            try
            {
                CreatePayment();
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
                _onCancel?.Invoke();
                OnClose();
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Amount sent to the payment service and passed back through _onOnline and _onOffline;
        /// fixed for the life of this popup.
        /// </summary>
        private readonly decimal Price;

        /// <summary>
        /// Token returned by a successful Create; it identifies the payment for CheckPayment and
        /// Return and is handed to the callbacks. Dispose sets it to null.
        /// </summary>
        private string _saleToken;

        /// <summary>
        /// QR key from the Create response, passed to the guest window for display.
        /// </summary>
        private string _paymentQrCodeLink;

        /// <summary>
        /// Таймер отмены оплаты
        /// </summary>
        private System.Timers.Timer _timerPaymentCancel;

        /// <summary>
        /// Событие отмены оплаты
        /// </summary>
        private Action _onCancel;

        /// <summary>
        /// Событие после успешной оплаты
        /// </summary>
        private Action<decimal, string> _onOnline;

        /// <summary>
        /// Событие после успешной оплаты в офлайн
        /// </summary>
        private Action<decimal, string> _onOffline;

        private Visibility _manualPaymentButtonVisibility;

        private Visibility _checkPaymentPreloaderVisibility;

        private Visibility _cancelPaymentPreloaderVisibility;

        private TimeSpan _timerTimeSpan;

        private string _popupText;

        /// <summary>
        /// Guest-facing QR window; it stays null when no secondary screen is found, so every use
        /// goes through the null-conditional GuestPaymentView.
        /// </summary>
        private Window _guestPaymentPopupView;

        /// <summary>
        /// Блокировка повторного завершения оплаты
        /// </summary>
        private readonly object _paymentCompletedLock = new object();


        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property and exposes it as WaitPaymentPopupViewModel; the getter yields
        /// null if the base view model is of another type.
        /// </summary>
        public new WaitPaymentPopupViewModel ViewModel
        {
            get => base.ViewModel as WaitPaymentPopupViewModel;
            set => base.ViewModel = value;
        }

        private GuestPaymentPopupView GuestPaymentView => _guestPaymentPopupView as GuestPaymentPopupView;
        /// <summary>
        /// Resolved on each access from the controller's current view, so it is null whenever
        /// another view is current.
        /// </summary>
        private WaitPaymentPopupView WaitPaymentPopupView => PluginContext.ViewController.CurrentView as
            WaitPaymentPopupView;

        public IOrder Order { get; set; }

        public IPaymentItem PaymentItem { get; set; }

        public IPointOfSale PointOfSale { get; set; }

        public IOperationService Operation { get; set; }

        public IViewManager ViewManager { get; private set; }

        /// <summary>
        /// Set by completion, cancel and close; polling and the manual check stop once it is true.
        /// OnPaymentCancel resets it only when cancelling throws.
        /// </summary>
        public bool IsClosing { get; private set; }

        /// <summary>
        /// Set only inside the lock in OnPaymentCompleted, so completion runs once even if polling
        /// and a manual check both report success.
        /// </summary>
        public bool IsPaid { get; private set; }
        
        /// <summary>
        /// Платеж создан в php-сервисе Newpay
        /// </summary>
        public bool IsCreated { get; private set; }

        public Visibility ManualPaymentButtonVisibility
        {
            get => _manualPaymentButtonVisibility;
            set
            {
                _manualPaymentButtonVisibility = value;
                OnPropertyChanged(nameof(ManualPaymentButtonVisibility));
            }
        }

        public Visibility CheckPaymentPreloaderVisibility
        {
            get => _checkPaymentPreloaderVisibility;
            set
            {
                _checkPaymentPreloaderVisibility = value;
                OnPropertyChanged(nameof(CheckPaymentPreloaderVisibility));
            }
        }

        public Visibility CancelPaymentPreloaderVisibility
        {
            get => _cancelPaymentPreloaderVisibility;
            set
            {
                _cancelPaymentPreloaderVisibility = value;
                OnPropertyChanged(nameof(CancelPaymentPreloaderVisibility));
            }
        }

        public TimeSpan TimerTimeSpan
        {
            get => _timerTimeSpan;
            set
            {
                _timerTimeSpan = value;
                OnPropertyChanged(nameof(TimerTimeSpan));
            }
        }

        public string PopupText
        {
            get => _popupText;
            set
            {
                _popupText = value;
                OnPropertyChanged(nameof(PopupText));
            }
        }

        #endregion

        #region Handlers

        private void TimerTick(object sender, EventArgs e)
        {
            // Adds one second per tick, so the value is the time elapsed since the popup was
            // created.
            TimerTimeSpan = TimerTimeSpan.Add(TimeSpan.FromSeconds(1));
        }

        private void CreateTimer()
        {
            // A DispatcherTimer raises Tick on the dispatcher of the thread that creates it, so
            // TimerTimeSpan changes there. The timer is kept only by this local and its event
            // subscription.
            var timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1),
            };
            timer.Tick += TimerTick;
            _timerTimeSpan = TimeSpan.Zero;
            timer.Start();
        }

        /// <summary>
        /// Converts order lines into the item list sent with the payment request. Lines whose title
        /// comes out empty are dropped, including unknown line types and lines with a null product
        /// or service. Any exception yields an empty list rather than failing creation.
        /// </summary>
        private List<OrderItem> GetItemsFromOrder(IOrder order)
        {
            var items = new List<OrderItem>();
            try
            {
                items = order.Items.Select(item =>
                    {
                        // Service lines always count as a single unit at their own price.
                        if (item is IOrderServiceItem service)
                        {
                            decimal price = service.Price;

                            return new OrderItem()
                            {
                                Amount = 1,
                                Price = price,
                                Title = service.Service?.Name ?? string.Empty,
                            };
                        }

                        if (item is IOrderProductItem product)
                        {
                            var price = product.Price;

                            return new OrderItem()
                            {
                                Amount = product.Amount,
                                Price = price,
                                Title = product.Product?.Name ?? string.Empty
                            };
                        }

                        if (item is IOrderCompoundItem compound)
                        {
                            // A compound line's unit price is the sum of both component prices and
                            // all modifier prices. For example, primary 100, secondary 50 and
                            // common modifiers totalling 20 give 170 before the available
                            // modifiers are added. Each ?? 0 turns a null collection into a zero
                            // contribution.
                            var price = compound.PrimaryComponent?.Price ?? 0;
                            price += compound.SecondaryComponent?.Price ?? 0;
                            price += compound.CommonModifiers?.Sum(modifier => modifier.ResultSum) ?? 0;
                            // The inner Sum works over nullable decimals and skips products that
                            // are null. The outer ?? 0 covers a null collection.
                            price += compound.AvailableCommonGroupModifiers?.Sum(modifier =>
                                    modifier.Items.Sum(childModifer => childModifer.Product?.Price)) ??
                                     0;
                            price += compound.AvailableCommonSimpleModifiers?.Sum(modifier =>
                                modifier.Product.Price) ?? 0;
                            price += compound.AvailableComponentGroupModifiers?.Sum(modifier =>
                                    modifier.Items.Sum(childModifer => childModifer.Product?.Price)) ??
                                     0;
                            price += compound.AvailableComponentSimpleModifiers?.Sum(modifier =>
                                modifier.Product.Price) ?? 0;

                            return new OrderItem()
                            {
                                Amount = compound.Amount,
                                Price = price,
                                Title = compound.PrimaryComponent?.Product?.Name ?? string.Empty
                            };
                        }

                        // Placeholder with an empty title, so the Where below removes it.
                        return new OrderItem()
                        {
                            Title = string.Empty
                        };
                    })
                    .Where(item => item.Title != string.Empty)
                    .ToList();
            }
            catch (Exception e)
            {
                items = new List<OrderItem>();
                PluginContext.Logger.Error(e, e.Message);
            }

            return items;
        }

        /// <summary>
        /// Sends the sum and items to the service and branches on the response. A null response
        /// means the service could not be reached. Success sets up the token, the timers, optional
        /// polling and the guest window. A response with a defined CodeError shows that error to
        /// the cashier. Any other result cancels silently.
        /// </summary>
        private void CreatePayment()
        {
            var items = GetItemsFromOrder(Order);
            var response = PluginContext.PaymentRestClient.Create(Price, items);
            if (response == null)
            {
                PluginContext.Logger.Warning("Нет доступа к сервису NewPay");
                Operation.AddErrorMessage(
                    "Не удалось получить доступ к NewPay. Попробуйте повторить оплату или предложите другой способ",
                    "FpsPlugin", TimeSpan.FromSeconds(15));
                _onCancel?.Invoke();
                OnClose();
                return;
            }
            
            //Оплата успешно создана
            if (response.Code == FpsResponseCode.Success)
            {
                // IsCreated tells OnPaymentCancel that a payment exists on the service side and
                // must be cancelled and returned.
                IsCreated = true;
                // The lifetime timer starts only for a created payment, so a failed creation never
                // triggers a timed cancel.
                StartTimerPaymentCancel();
                _saleToken = response.SaleToken;
                _paymentQrCodeLink = response.QrKey;
                CheckPaymentPreloaderVisibility = Visibility.Collapsed;
                CancelPaymentPreloaderVisibility = Visibility.Collapsed;
                var osVersion = Environment.OSVersion.Version;
                PluginContext.Logger.Information("[OS version] minor: {minor}, major: {major}", osVersion.Minor, osVersion.Major);
                // Versions below 6.2 get no automatic polling; the cashier must use the manual
                // check button. For example, 6.1 takes this branch, while 6.2 and 10.0 take the
                // else branch.
                if (osVersion.Major < 6 || (osVersion.Major == 6 && osVersion.Minor < 2))
                {
                    //Windows 7
                    PopupText = "Автоматическая проверка платежа недоступна, используйте\n кнопку \"Проверить статус оплаты\"";
                }
                else
                {
                    PopupText = "Если ожидание статуса оплаты происходит длительное время, пожалуйста, нажмите на\nкнопку \"Проверить статус оплаты\".";
                    // The retry condition is a response that is null or not Result true, while the
                    // popup is neither paid nor closing. Up to 150 retries at 5-second intervals
                    // give at most 750 seconds of waiting. Once IsPaid or IsClosing is set, the
                    // next result ends the loop.
                    var policyIsCompleted =  Policy<FpsCheckPaymentResponse>
                        .HandleResult(item => (item == null || item.Result != true) && !IsPaid && !IsClosing)
                        .WaitAndRetryAsync(150,
                            item => TimeSpan.FromSeconds(5),
                            (restResponse, timeSpan, retryNumber, context) =>
                            {
                                PluginContext.Logger.Information(
                                    "Автоматически подтвердить оплату не удалось. Ожидание {TimeSpan} с. перед повторением. Номер попытки {RetryNumber}",
                                    timeSpan, retryNumber);
                            });

                    // The retry policy is wrapped in a 10-minute timeout. The returned task is not
                    // awaited, so the constructor goes straight on to ShowGuestPaymentView while
                    // polling runs in the background.
                    Policy.TimeoutAsync(TimeSpan.FromMinutes(10))
                        .WrapAsync(policyIsCompleted)
                        .ExecuteAsync(() => Task.Run(() =>
                        {
                            try
                            {
                                // A returned null does not match the retry condition once IsPaid
                                // or IsClosing is true, so this return ends polling.
                                if (IsPaid || IsClosing)
                                {
                                    return null;
                                }
                                var checkPaymentResponse = PluginContext.PaymentRestClient.CheckPayment(_saleToken);
                                if (checkPaymentResponse?.Result == true)
                                {
                                    // OnPaymentCompleted sets IsPaid, so the returned Result true
                                    // response also stops the retries.
                                    OnPaymentCompleted();
                                }

                                return checkPaymentResponse;
                            }
                            catch (Exception e)
                            {
                                PluginContext.Logger.Error(e,
                                    "При подтверждении платежа произошел сбой: {ExMessage}",
                                    e.Message);
                                // Exceptions become a non-successful response instead of
                                // propagating, so the policy keeps retrying after transient
                                // failures.
                                return new FpsCheckPaymentResponse
                                {
                                    Code = FpsResponseCode.ServerError,
                                    CodeError = FpsResponseCodeError.Undefined,
                                    Error = e.Message,
                                    Result = false
                                };
                            }
                        }));
                }
                // Called for every successful creation, including the branch without polling.
                ShowGuestPaymentView();
            }
            //Произошла ошибка при создании оплаты в php-сервисе Newpay
            else if (response.CodeError != FpsResponseCodeError.Undefined)
            {
                PluginContext.Logger.Warning(
                    "Ошибка NewPay: [{RespCodeError}] {RespError}",
                    (int)response.CodeError, response.Error);
                Operation.AddErrorMessage(
                    $"Ошибка NewPay: [{(int)response.CodeError}] {response.Error}",
                    "FpsPlugin");
                _onCancel?.Invoke();
                OnClose();
            }
            else
            {
                _onCancel?.Invoke();
                OnClose();
            }
        }

        /// <summary>
        /// Оплата успешно произведена
        /// </summary>
        public void OnPaymentCompleted()
        {
            // Only the check-and-set of IsPaid is locked; any second caller returns here without
            // repeating notifications or callbacks.
            lock (_paymentCompletedLock)
            {
                if (IsPaid)
                {
                    return;
                }
                IsPaid = true;
            }
            IsClosing = true;
            // The guest window belongs to its own dispatcher, so ShowGratitude is marshalled
            // there. When no guest window exists, nothing is shown.
            GuestPaymentView?.Dispatcher.Invoke(() =>
            {
                GuestPaymentView?.DataContext.Model.ShowGratitude();
            });
            PluginContext.Logger.Information("Платеж успешно проведен для заказа №{OrderNumber}", Order.Number);
            Operation.AddNotificationMessage("Оплата через NewPay завершена успешно", "FpsPlugin",
                TimeSpan.FromSeconds(15));
            // The callback receives the fixed price and sale token before OnClose disposes them.
            _onOnline?.Invoke(Price, _saleToken);
            OnClose();
        }

        /// <summary>
        /// Оплата завершена в ручном режиме
        /// </summary>
        public void OnOfflinePaymentCompleted()
        {
            // The waiting window is minimized while the yes/no confirmation is open and maximized
            // again afterwards, whatever the answer.
            WaitPaymentPopupView.WindowState = WindowState.Minimized;
            // Confirmation alone is not enough; a popup already closing ignores a positive answer.
            // This path sets IsClosing but not IsPaid.
            if (ViewManager.ShowYesNoPopup("", "Вы уверены\nчто хотите подтвердить оплату в ручном режиме?") && !IsClosing)
            {
                IsClosing = true;
                GuestPaymentView?.Dispatcher.Invoke(() =>
                {
                    GuestPaymentView?.DataContext.Model.ShowGratitude();
                });
                PluginContext.Logger.Warning($"Платеж успешно проведен в офлайн режиме для заказа №{Order.Number}");
                Operation.AddNotificationMessage("Оплата через NewPay завершена в офлайн режиме",
                    "FpsPlugin",
                    TimeSpan.FromSeconds(15));
                // Callers get the same price and token as the online path, through the offline
                // callback.
                _onOffline?.Invoke(Price, _saleToken);
                OnClose();
            }

            WaitPaymentPopupView.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Used both by the cancel button and by the lifetime timer. It does nothing if the popup
        /// is already closing. Without a sale token it reports an error and returns while the popup
        /// stays open.
        /// </summary>
        public void OnPaymentCancel()
        {
            try
            {
                if (IsClosing)
                {
                    return;
                }

                if(string.IsNullOrWhiteSpace(_saleToken))
                {
                    
                    PluginContext.Operations.AddErrorMessage("Не удалось получить идентификатор оплаты", "FpsPlugin", TimeSpan.FromSeconds(10));
                    PluginContext.Logger.Error("Не удалось получить SaleToken");
                    return;
                }

                // IsClosing is raised before the slow work so that polling and a timer firing
                // concurrently stop at their own IsClosing checks.
                IsClosing = true;
                CancelPaymentPreloaderVisibility = Visibility.Visible;
                GuestPaymentView?.Dispatcher?.Invoke(() =>
                    {
                        GuestPaymentView?.DataContext?.Model?.ShowCancel();
                    }
                );

                //Отмена оплаты
                if (IsCreated)
                {
                    PluginContext.Logger.Warning("Платеж отменен для заказа №{OrderNumber}", Order?.Number);
                    Operation?.AddNotificationMessage("Оплата через NewPay была отменена", "FpsPlugin", TimeSpan.FromSeconds(15));
                    // The token is copied to a local because OnClose, called right after, runs
                    // Dispose and sets _saleToken to null before the background task may read it.
                    var currentSaleToken = _saleToken;
                    // Cancel and Return run in the background so the popup can close without
                    // waiting for the service.
                    Task.Run(() =>
                        {
                            PluginContext.PaymentRestClient.Cancel();
                            var newPayRequest = new Plugin.App.Models.NewPayRequest()
                            {
                                Type = Plugin.App.Enums.NewPayRequestType.Return,
                                SaleToken = currentSaleToken
                            };
                            try
                            {
                                var response = PluginContext.PaymentRestClient.Return(currentSaleToken);
                                // The return request is queued in NewPayRequestCacheQueue when the
                                // response's CodeError is Undefined or when Return throws. A null
                                // response or any other CodeError leaves it unqueued.
                                if (response?.CodeError == FpsResponseCodeError.Undefined)
                                {
                                    PluginContext.NewPayRequestCacheQueue.Enqueue(newPayRequest);
                                }
                            }
                            catch (Exception ex)
                            {
                                PluginContext.Logger.Error(ex, ex.Message);
                                PluginContext.NewPayRequestCacheQueue.Enqueue(newPayRequest);
                            }
                        }
                    );
                }

                _onCancel?.Invoke();
                OnClose();
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
                // On failure the closing flag and preloader are reset so the cashier can try
                // cancelling again.
                IsClosing = false;
                CancelPaymentPreloaderVisibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Common end of every path. Setting IsClosing first stops polling at its next check.
        /// Dispose errors are logged so the view still closes.
        /// </summary>
        public void OnClose()
        {
            IsClosing = true;
            try
            {
                Dispose();
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
            }
            finally
            {
                // Closing is delayed by one second on a background task, so the gratitude or
                // cancel screen just set on the guest window stays up briefly. Both view
                // controllers are closed.
                Task.Run(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                        PluginContext.ViewControllerSecond.Close();
                        PluginContext.ViewController.Close();
                    }
                    catch (Exception e)
                    {
                        PluginContext.Logger.Error(e, e.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Ручная отправка статуса оплаты
        /// </summary>
        public async void OnCheckPayment()
        {
            try
            {
                PluginContext.Logger.Warning("Вызвана проверка статуса оплаты");
                CheckPaymentPreloaderVisibility = Visibility.Visible;

                //Больше не выполнять, так как платеж закрывается
                if (IsClosing || IsPaid)
                {
                    return;
                }

                if(string.IsNullOrWhiteSpace(_saleToken))
                {
                    
                    PluginContext.Operations.AddErrorMessage("Не удалось получить идентификатор оплаты", "FpsPlugin", TimeSpan.FromSeconds(10));
                    PluginContext.Logger.Error("Не удалось получить SaleToken");
                    return;
                }
                // The blocking REST call runs on the thread pool; the rest of the method resumes
                // after the await.
                var checkPaymentResponse = await Task.Run(() =>
                {
                    return PluginContext.PaymentRestClient.CheckPayment(_saleToken);
                });
                // The preloader is hidden five seconds after the response arrives. This is not
                // awaited, so the result handling below runs immediately.
                _ = Task.Run(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
                        CheckPaymentPreloaderVisibility = Visibility.Collapsed;
                    }
                    catch (Exception e)
                    {
                        PluginContext.Logger.Error(e, e.Message);
                    }
                });
                //Ошибка выполнения
                if (checkPaymentResponse != null && checkPaymentResponse.Code == FpsResponseCode.ServerError)
                {
                    PluginContext.Operations.AddErrorMessage("Не удалось получить статус оплаты по заказу. Пожалуйста, нажмите на кнопку “Отмена и возврат средств“ и предложите гостю другой способ оплаты.", "FpsPlugin", TimeSpan.FromSeconds(10));
                    PluginContext.Logger.Error("Не удалось получить статус оплаты по заказу {@CheckPaymentResponse}", checkPaymentResponse);
                }
                else if (checkPaymentResponse?.Result == true)
                {
                    OnPaymentCompleted();
                }
                else
                {
                    //Платеж еще не выполнен
                    if (checkPaymentResponse?.Status == (int)FpsPaymentStatus.Created)
                    {
                        PluginContext.Operations.AddNotificationMessage("Оплата еще не произведена.", "FpsPlugin", TimeSpan.FromSeconds(10));
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage("Не удалось проверить статус оплаты. Проверьте подключение к интернету.", "FpsPlugin", TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Показать окно с оплатой для гостя
        /// </summary>
        private void ShowGuestPaymentView()
        {
            // Runs off the caller's thread and marshals onto the view model window's dispatcher.
            // If the view model or window is null, nothing is shown.
            Task.Run(()  =>
            {
                try
                {
                    ViewModel?.Window?.Dispatcher?.Invoke(() =>
                    {
                        try
                        {
                            // The guest window is created only when a non-primary screen exists.
                            // It shows the restaurant name, order number, open time, price and QR
                            // link.
                            if (ScreenHelper.GetScreen((item) => !item.Primary) != null)
                            {
                                _guestPaymentPopupView = GuestPaymentPopupView.Generator(Operation.GetHostRestaurant().CompanyName, Order.Number, Order.OpenTime, Price, _paymentQrCodeLink);
                                _guestPaymentPopupView.Show();
                            }
                            else
                            {
                                PluginContext.Logger.Warning("There is no guest screen, a second monitor is required to display the QR-code");
                            }
                        }
                        catch
                        {
                            PluginContext.Logger.Warning("There is no guest screen, a second monitor is required to display the QR-code");
                        }
                    });
                }
                catch (Exception e)
                {
                    PluginContext.Logger.Error(e, e.Message);
                }
            });
        }

        /// <summary>
        /// Запуск таймера закрытия оплаты по истечении срока действия SaleToken
        /// </summary>
        private void StartTimerPaymentCancel()
        {
            // Lifetime comes from configuration in seconds and is converted to milliseconds; for
            // example, 300 becomes 300000.
            var timerInterval = PluginContext.FpsConfig.PayLifetimeInSecond;
            _timerPaymentCancel = new System.Timers.Timer(TimeSpan.FromSeconds(timerInterval).TotalMilliseconds);
            // Elapsed fires on a thread-pool thread; OnPaymentCancel returns at once if the popup
            // is already closing.
            _timerPaymentCancel.Elapsed += (sender, arg) => {
                OnPaymentCancel();
            };
            // AutoReset false makes the timer fire once, so the payment is cancelled only once
            // when its lifetime ends.
            _timerPaymentCancel.AutoReset = false;
            _timerPaymentCancel.Start();
        }

        #endregion

        #region Destrucror

        /// <summary>
        /// Releases references and callbacks so late background work cannot invoke them. It also
        /// disposes the lifetime timer so it no longer triggers a cancel after close. Listed
        /// exceptions are logged and base disposal still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    _saleToken = null;
                    _paymentQrCodeLink = null;
                    Order = null;
                    PaymentItem = null;
                    PointOfSale = null;
                    Operation = null;
                    ViewManager = null;
                    _onCancel = null;
                    _onOnline = null;
                    _onOffline = null;
                    if (_timerPaymentCancel != null)
                    {
                        _timerPaymentCancel?.Dispose();
                        _timerPaymentCancel = null;
                    }
                }
            }
            catch (ObjectDisposedException e)
            {
                PluginContext.Logger.Error(e, e.Message);
            }
            catch (AggregateException aggregateException)
            {
                PluginContext.Logger.Error(aggregateException, aggregateException.Message);
            }


            base.Dispose(disposing);
        }

        #endregion
    }
}

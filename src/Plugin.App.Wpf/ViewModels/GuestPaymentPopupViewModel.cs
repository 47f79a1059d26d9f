/*
 * Holds the model that the guest window binds to.
 */
using Plugin.App.Wpf.Models;

namespace Plugin.App.Wpf.ViewModels
{
    public class GuestPaymentPopupViewModel
    {
        public GuestPaymentPopupModel Model { get; set; }
    }
}

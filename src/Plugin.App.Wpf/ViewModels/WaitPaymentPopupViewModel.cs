/*
 * Pairs the cashier window with its model; the window's DataContext points here.
 */
using System.Windows;
using Plugin.App.Wpf.Models;

namespace Plugin.App.Wpf.ViewModels
{
    public class WaitPaymentPopupViewModel
    {
        public WaitPaymentPopupModel Model { get; set; }

        public Window Window { get; set; }
    }
}

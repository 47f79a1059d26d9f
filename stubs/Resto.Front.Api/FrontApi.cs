// Stand-in for the iiko Front API (Resto.Front.Api), which no registry serves: only the members that the
// plug-in and the IikoFront stand-in call, in the namespaces that the plug-in uses.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>Plug-in that iiko Front creates; disposed when it unloads</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface IOperationService
    {
        void AddErrorMessage(string message, string source, TimeSpan? timeout = null);

        void AddNotificationMessage(string message, string source, TimeSpan timeout);

        IRestaurant GetHostRestaurant();

        /// <summary>Registers a payment system; disposing the result unregisters it</summary>
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor);
    }

    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }

        string PaymentSystemName { get; }

        /// <summary>Returns when paid; throws <see cref="PaymentActionCancelledException"/> when cancelled</summary>
        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, IPointOfSale pointOfSale,
            IOperationService operations, IViewManager viewManager);
    }

    public class PaymentActionCancelledException : Exception
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        bool ShowYesNoPopup(string title, string message);
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IRestaurant
    {
        string CompanyName { get; }
    }

    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    /// <summary>
    /// Empty here, whereas in the iiko Front API a payment item carries data such as its sum and
    /// payment type.
    /// </summary>
    public interface IPaymentItem
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        int Number { get; }

        DateTime OpenTime { get; }

        IReadOnlyList<IOrderRootItem> Items { get; }
    }

    public interface IOrderRootItem
    {
    }

    public interface IProduct
    {
        string Name { get; }

        decimal Price { get; }
    }

    public interface IService
    {
        string Name { get; }
    }

    public interface IOrderProductItem : IOrderRootItem
    {
        decimal Amount { get; }

        decimal Price { get; }

        IProduct Product { get; }
    }

    public interface IOrderServiceItem : IOrderRootItem
    {
        decimal Price { get; }

        IService Service { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
        decimal Amount { get; }

        IOrderCompoundItemComponent PrimaryComponent { get; }

        IOrderCompoundItemComponent SecondaryComponent { get; }

        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }

        IReadOnlyList<IGroupModifier> AvailableCommonGroupModifiers { get; }

        IReadOnlyList<IModifier> AvailableCommonSimpleModifiers { get; }

        IReadOnlyList<IGroupModifier> AvailableComponentGroupModifiers { get; }

        IReadOnlyList<IModifier> AvailableComponentSimpleModifiers { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        decimal Price { get; }

        IProduct Product { get; }
    }

    public interface IOrderModifierItem
    {
        decimal ResultSum { get; }
    }

    public interface IGroupModifier
    {
        IReadOnlyList<IModifier> Items { get; }
    }

    public interface IModifier
    {
        IProduct Product { get; }
    }
}

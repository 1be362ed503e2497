/*
 * Drives the anonymous preferences model against an in-memory host, checking how promo codes are
 * activated, refused, restored or disabled for premium orders, how bonus links and products are
 * accepted, and that a vanished order blocks continuing. One fixture builds the host, the server
 * and the plugin for the whole class. Each test adds its own order to that host and opens a model
 * on it by id. After any asynchronous action the test polls IsLoading until it clears, then reads
 * back what the model stored in the order's data.
 */
using System;
using System.Threading;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Controls.NotificationBar;
using Plugin.SailPlay.App.Wpf.Models;
using Resto.Front.Api;
using SailPlayServer;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The loaded plugin, its host and the SailPlay/MTS stand-in answering from its data.json.
    /// </summary>
    public sealed class PluginFixture : IDisposable
    {
        /// <summary>
        /// Initializers run top to bottom, so the host is attached before the plugin is
        /// constructed; the EntryPoint tests show that start-up writes to the attached host.
        /// </summary>
        public readonly InMemoryHost Host = new InMemoryHost().Attach();
        private readonly StandInServer _server = new StandInServer();
        private readonly EntryPoint _plugin = new EntryPoint();

        /// <summary>
        /// Disposal runs in the reverse of construction order, so the plugin goes before the
        /// server.
        /// </summary>
        public void Dispose()
        {
            _plugin.Dispose();
            _server.Dispose();
        }
    }

    /// <summary>
    /// The class fixture shares one host across every test here, so each test makes fresh orders
    /// instead of assuming an empty host.
    /// </summary>
    public class AnonymousPreferencesModelTests : IClassFixture<PluginFixture>
    {
        private readonly InMemoryHost _host;

        public AnonymousPreferencesModelTests(PluginFixture fixture)
        {
            _host = fixture.Host;
        }

        [Fact]
        public void AcceptedCodeIsKeptOnTheOrderAndActivatingAgainClearsIt()
        {
            var order = NewOrder();
            var model = Open(order);

            model.Promocode = "WELCOME10";
            Activate(model);
            Assert.True(model.IsPromocodeActivated);
            Assert.Equal(NotificationType.Information, model.NotificationType);
            Assert.Equal("WELCOME10", order.GetPromocodeData());

            // Activating while a code is already active turns it off and removes it from the
            // order.
            Activate(model);
            Assert.False(model.IsPromocodeActivated);
            Assert.Null(order.GetPromocodeData());
        }

        [Fact]
        public void RefusedOrBlankCodeIsNotKept()
        {
            var order = NewOrder();
            var model = Open(order);

            // A whitespace-only code cannot be activated at all, so the model is never asked to
            // check it.
            model.Promocode = " ";
            Assert.False(model.CanPromocodeActivate());

            model.Promocode = "UNKNOWN";
            Activate(model);
            Assert.False(model.IsPromocodeActivated);
            Assert.Equal(NotificationType.Error, model.NotificationType);
            Assert.Equal(PromocodeHelper.PromocodeStatus.NotAvailable, model.PromocodeStatus);
            // A refused code blocks continuing, unlike the disabled case for premium orders.
            Assert.False(model.CanContinue());
            Assert.Null(order.GetPromocodeData());
        }

        [Fact]
        public void PersonalCodePassesOnlyWithThePhoneOfTheCheckin()
        {
            // This order has no check-in data, so the personal code is refused.
            var anonymous = Open(NewOrder());
            anonymous.Promocode = "VIP2026";
            Activate(anonymous);
            Assert.False(anonymous.IsPromocodeActivated);

            var order = NewOrder();
            // Check-in JSON stored under CheckinKey supplies the phone the personal code is tied
            // to.
            _host.SetOrderData(order, SailPlayOrderExtensions.CheckinKey, "{\"UserPhone\":\"79001234567\"}");
            var checkedIn = Open(order);
            checkedIn.Promocode = "VIP2026";
            Activate(checkedIn);
            Assert.True(checkedIn.IsPromocodeActivated);
            Assert.Equal("VIP2026", order.GetPromocodeData());
        }

        [Fact]
        public void OpeningRestoresTheOrdersCodeOrDisablesCodesForPremium()
        {
            var withCode = NewOrder();
            // A code stored on the order before opening comes back in the model already activated.
            withCode.SetPromocodeData("WELCOME10", _host);
            var restored = Open(withCode);
            Assert.Equal("WELCOME10", restored.Promocode);
            Assert.True(restored.IsPromocodeActivated);
            Assert.Equal(NotificationType.Information, restored.NotificationType);

            var premium = NewOrder();
            premium.SetPromocodeData("WELCOME10", _host);
            // A premium client id disables codes: opening clears the stored code, activation is
            // refused, and continuing is still allowed.
            premium.SetPremiumClientId("mts-100234", _host);
            var model = Open(premium);
            model.Promocode = "WELCOME10";
            Assert.Equal(PromocodeHelper.PromocodeStatus.Disabled, model.PromocodeStatus);
            Assert.False(model.CanPromocodeActivate());
            Assert.True(model.CanContinue());
            Assert.Null(premium.GetPromocodeData());
        }

        [Fact]
        public void OnlyAnActiveBonusLinkAppliesPremium()
        {
            const string activeLink = "https://premium.mts.example/bonus/7f3a9c";
            var validator = new BonusLinkValidator();
            Assert.True(validator.Validate(activeLink).IsValid);
            // Both a bare code and a link with an ftp scheme fail validation.
            Assert.False(validator.Validate("WELCOME10").IsValid);
            Assert.False(validator.Validate("ftp://premium.mts.example/bonus/7f3a9c").IsValid);

            var order = NewOrder();
            Assert.True(BarcodeScannedHelper.OnBonusLinkScanned(activeLink, order, _host, _host));
            Assert.Equal("mts-100234", order.GetPremiumClientId());

            var other = NewOrder();
            // An unknown link returns false and leaves the order's data empty.
            Assert.False(BarcodeScannedHelper.OnBonusLinkScanned("https://premium.mts.example/bonus/unknown", other, _host, _host));
            Assert.Empty(other.Data);
        }

        [Fact]
        public void OnlyAnActiveProductIsAdded()
        {
            var active = new Product { Id = Guid.NewGuid(), Name = "Gift", IsActive = true };
            var inactive = new Product { Id = Guid.NewGuid(), Name = "Old gift" };
            // These products stay on the shared host for later tests; fresh Guids keep them from
            // clashing. The inactive one leaves IsActive unset.
            _host.Products.AddRange(new[] { active, inactive });
            var order = NewOrder();
            var model = Open(order);

            Assert.True(model.CanAddProduct(active.Id));
            model.AddProduct(active.Id);
            // The product is added asynchronously, so the test waits before it reads the items.
            Wait(model);
            Assert.Equal(active, Assert.Single(order.Items));

            Assert.False(model.CanAddProduct(inactive.Id));
            Assert.False(model.CanAddProduct(Guid.NewGuid()));
        }

        [Fact]
        public void CannotContinueOnAnOrderThatNoLongerExists()
        {
            var order = NewOrder();
            var model = Open(order);
            // The order is removed only after the model is opened, so the model still holds its
            // id.
            _host.Orders.Remove(order);

            Assert.False(model.CanContinue());
        }

        private InMemoryHost.Order NewOrder()
        {
            var order = new InMemoryHost.Order();
            // Registering with the shared host lets the model find the order by id.
            _host.Orders.Add(order);
            return order;
        }

        private AnonymousPreferencesModel Open(InMemoryHost.Order order)
        {
            // The error callback rethrows, so an error the model reports surfaces as an exception
            // instead of passing silently.
            return new AnonymousPreferencesModel(order.Id, _host, exception => throw exception, _host);
        }

        private static void Activate(AnonymousPreferencesModel model)
        {
            model.Activate();
            Wait(model);
        }

        private static void Wait(AnonymousPreferencesModel model)
        {
            // SpinUntil polls for up to ten seconds and returns false on timeout, which the assert
            // turns into a failure rather than a hang.
            Assert.True(SpinWait.SpinUntil(() => !model.IsLoading, TimeSpan.FromSeconds(10)));
        }
    }
}

/*
 * Holds the state of a bindable banner. ShowOrNot either copies a product's picture link, title
 * and extra count into properties and makes the banner visible, or hides it. Each setter goes
 * through Set, which raises PropertyChanged with the property's own name only when the value
 * really changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Home
{
    /// <summary>
    /// Home screen notice that a product of the wait list is back: its picture, name and how many
    /// more products came back. Hidden until ShowOrNot gets data that asks for it.
    /// </summary>
    public class WaitListNotificationBanner : INotifyPropertyChanged
    {
        /// <summary>
        /// Turns the product's image id into the URL stored in ImageUrl.
        /// </summary>
        private readonly IEcomImageLinkProvider _imageLinkProvider;
        private bool _visible;
        /// <summary>
        /// The text fields start as empty strings, the same value ShowOrNot sets when data is
        /// missing.
        /// </summary>
        private string _imageUrl = string.Empty;
        private string _productName = string.Empty;
        private string _productCount = string.Empty;

        public WaitListNotificationBanner(IEcomImageLinkProvider imageLinkProvider, Action onNotificationClicked)
        {
            _imageLinkProvider = imageLinkProvider;
            OnNotificationClicked = onNotificationClicked;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Action OnNotificationClicked { get; }

        public bool Visible
        {
            get => _visible;
            set => Set(ref _visible, value);
        }

        public string ImageUrl
        {
            get => _imageUrl;
            private set => Set(ref _imageUrl, value);
        }

        public string ProductName
        {
            get => _productName;
            private set => Set(ref _productName, value);
        }

        /// <summary>
        /// "+N" for the other products that came back, empty for one product.
        /// </summary>
        public string ProductCount
        {
            get => _productCount;
            private set => Set(ref _productCount, value);
        }

        /// <summary>
        /// A missing product hides the banner even when the notification is required. Hiding keeps
        /// the earlier texts; they are just not shown.
        /// </summary>
        public void ShowOrNot((Product Product, bool NotificationRequired, int ProductsCount) data)
        {
            if (!data.NotificationRequired || data.Product == null)
            {
                Hide();
                return;
            }

            // A null image id or link gives an empty URL. The texts are set before Visible, so the
            // banner appears with its new content.
            ImageUrl = _imageLinkProvider.BuildLink(data.Product.Image?.Id) ?? string.Empty;
            ProductName = data.Product.Title ?? string.Empty;
            // The featured product is one of the count: 3 gives "+2", and 1 or 0 gives empty.
            ProductCount = data.ProductsCount > 1 ? $"+{data.ProductsCount - 1}" : string.Empty;
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The static Equals handles nulls and value types, so setting the same value raises no
            // event.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            // CallerMemberName fills propertyName with the calling property's name, for example
            // "Visible".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

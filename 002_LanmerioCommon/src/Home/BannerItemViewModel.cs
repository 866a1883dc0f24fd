/*
 * Wraps a Promotion as a banner item, passing most properties straight through to it and adding a
 * viewed flag. The flag comes from the optional admin context, both at construction and on each
 * later Update call. Without a context it is always true. IsViewed raises change notification only
 * when its value really changes. Equality combines that flag with the promotion's own equality.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Deeplinks;
using System;

namespace Lanmerio.Common.Home
{
    public class BannerItemViewModel : BaseItemViewModel, IEquatable<BannerItemViewModel>
    {
        private readonly IAdminContext _adminContext;

        public BannerItemViewModel(Promotion promotion, IAdminContext adminContext = null)
        {
            _adminContext = adminContext;
            Promotion = promotion;
            // EndsOn and TimePeriod are copied once here, while the other properties read
            // Promotion on each access.
            EndsOn = promotion.EndsOn;
            TimePeriod = $"с {promotion.BeginsOn:dd.MM.yyyy} до {promotion.EndsOn:dd.MM.yyyy}";
            Update();
        }

        public int Id => Promotion.Id;

        public string ImageUrl => Promotion.Picture;

        public PromotionKind PromotionKind => Promotion.PromotionKind;

        public DeeplinkType? Deeplink => Promotion.Deeplink;

        public string DeeplinkId => Promotion.DeeplinkId;

        public string Name => Promotion.Name;

        public string TimePeriod { get; }

        public DateTime EndsOn { get; }

        public Promotion Promotion { get; }

        private bool _isViewed;
        public bool IsViewed
        {
            get => _isViewed;
            private set
            {
                // Update can re-read an unchanged state, and this guard keeps that from raising a
                // needless PropertyChanged.
                if (_isViewed == value)
                    return;
                _isViewed = value;
                RaisePropertyChanged(nameof(IsViewed));
            }
        }

        public override string ToString() => $"{Id}: {Name}";

        #region IEquatable

        /// <summary>
        /// IsViewed takes part, so the same promotion before and after being viewed compares
        /// unequal.
        /// </summary>
        public bool Equals(BannerItemViewModel other)
        {
            if (other == null)
                return false;

            return IsViewed == other.IsViewed &&
                Promotion.Equals(other.Promotion);
        }
        #endregion

        public void Update()
        {
            // A null context gives true, so such banners never show as unviewed.
            IsViewed = _adminContext?.IsMyOfferViewed(Id) ?? true;
        }
    }

}

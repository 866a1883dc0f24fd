/*
 * Wraps a Promotion for editing: the constructor copies its category title, description, link text
 * and link into settable properties, while id, kind, deeplink, image and deeplink id are read
 * through from the wrapped promotion on each access.
 */
using System;
using Lanmerio.Common.Deeplinks;
using PropertyChanged;

namespace Lanmerio.Common.AdminTool;

[AddINotifyPropertyChangedInterface]
public class SalesAndNewsItemViewModel : IEquatable<SalesAndNewsItemViewModel>
{
    public SalesAndNewsItemViewModel(Promotion promotion, IAdminContext adminContext = null)
    {
        Promotion = promotion;
        // A null promotion fails here with a NullReferenceException.
        Name = promotion.CategoryTitle;
        Description = promotion.CategoryDescription;
        PromotionLinkText = promotion.CategoryLinkText;
        PromotionLink = promotion.CategoryLink;
    }
    
    public Promotion Promotion { get; }
    
    public int Id => Promotion.Id;

    public PromotionKind PromotionKind => Promotion.PromotionKind;

    public DeeplinkType? Deeplink => Promotion.Deeplink;

    public string ImageUrl => Promotion.Picture;

    public string DeeplinkId => Promotion.DeeplinkId;
    
    
  
    public string Name { get; set; }
    
    public string Description { get; set; }

    public string PromotionLinkText { get; set; }

    
    public string PromotionLink { get; set; }

    public bool Equals(SalesAndNewsItemViewModel other)
    {
        if (other == null)
            return false;

        // Equality compares only the wrapped promotions, so edited Name, Description or link
        // values never affect it.
        return Promotion.Equals(other.Promotion);
    }
}

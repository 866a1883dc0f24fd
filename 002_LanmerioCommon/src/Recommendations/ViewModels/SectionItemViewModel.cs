using System.Collections.Generic;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Recommendations.ViewModels;

/// <summary>
/// Элемент экрана "Рекомендации" отображающий секцию с рекомендациями
/// </summary>
public sealed class SectionItemViewModel
{
    /// <summary>
    /// Заголовок
    /// </summary>
    public string Title { get; }

    /// <summary>
    /// Идентификатор
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// Рекомендации
    /// </summary>
    public Product[] Products { get; }

    /// <summary>
    /// Товары для отображения
    /// </summary>
    public IReadOnlyList<RecomProductItemViewModel> Preview { get; }

    /// <summary>
    /// Включение кнопки перехода к просмотру всех товаров
    /// </summary>
    public bool ShowAllButton { get; }

    /// <summary>
    /// Включение кнопки перелистывания товаров
    /// </summary>
    public bool ShowShevronButton { get; }

    /// <summary>
    /// .ctor
    /// </summary>
    public SectionItemViewModel(
        string title,
        string identifier,
        Product[] products,
        IReadOnlyList<RecomProductItemViewModel> preview,
        bool showAllButton,
        bool showShevronButton)
    {
        // Products holds the full recommendation list, while Preview holds only the item view
        // models shown in the section. The two are passed in separately and may differ in length.
        Title = title;
        Id =identifier;
        Products = products;
        // Preview is kept exactly as given, with no copy and no check against Products.
        Preview = preview;
        ShowAllButton = showAllButton;
        ShowShevronButton = showShevronButton;
    }
}

namespace Lanmerio.Common.Ecom.Search.Infrastructure;

/// <summary>
/// State of the product search; LoadingProducts, ListOfProducts and EmptyProducts are other names
/// of InProgress, Content and NotFound.
/// </summary>
public enum SearchVisualState
{
    None,
    InProgress,
    Content,
    NotFound,
    LoadingProducts = InProgress,
    ListOfProducts = Content,
    EmptyProducts = NotFound
}

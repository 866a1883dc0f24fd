namespace Lanmerio.Android.Extensions {

    /// <summary>
    /// Ids of the catalog screen's views, as UnauthorizedCatalogFragment looks them up.
    /// </summary>
    public static class CatalogResource {

        public const int ToolbarId = Resource.Id.toolbar;

        public const int recyclerViewCategories = Resource.Id.recyclerViewCategories;

        public const int Search = Resource.Id.search_view;

        public const int appBarLayout = Resource.Id.appBarLayout;

        public const int toolbarLabel = Resource.Id.toolbarLabel;

        public const int Catalog = Resource.Id.catalog;

        public const int EmptyCatalog = Resource.Id.empty_catalog;
    }
}

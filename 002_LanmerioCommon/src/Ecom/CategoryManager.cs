/*
 * Builds the list of top-level category view models for display. It loads the top categories from
 * the repository, places two synthetic cashback and super-price entries first, and wraps each
 * loaded category after them. It then lets the highlight use case mark the list and moves a
 * NewYear category to the front. A repository failure is returned as the same DomainError, and no
 * entries are built.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Home;
using CSharpFunctionalExtensions;
using System.Reactive.Linq;

namespace Lanmerio.Common.Ecom
{
    public sealed class CategoryManager : ICategoryManager
    {
        private readonly ICategoryRepository _categoryRepository;
        private readonly HighlightCategoriesUseCase _highlightCategoriesUseCase;

        public CategoryManager(ICategoryRepository categoryRepository,
            HighlightCategoriesUseCase highlightCategories)
        {
            _categoryRepository = categoryRepository;
            _highlightCategoriesUseCase = highlightCategories;
        }

        public async Task<Result<List<CategoryItemViewModel>, DomainError>> GetTopCategories()
        {
            // All four boolean arguments are passed as false; what they control is decided by the
            // repository.
            var result = await _categoryRepository.TopCategories(false, false, false, false).ConfigureAwait(false);
            if (result.IsFailure)
            {
                return Result.Failure<List<CategoryItemViewModel>, DomainError>(result.Error);
            }

            var topCategories = result.Value;
            // Capacity is the loaded count plus the two synthetic entries. Both entries borrow
            // DefaultSortMap from the first loaded category, which is null when nothing was
            // loaded.
            var viewModels = new List<CategoryItemViewModel>(topCategories.Count + 2)
            {
                new CashbackAvailableCategoryItemViewModel(
                    new Category
                    {
                        Name = "Мой Кешбэк",
                        Type = CategoryType.CashbackAvailable,
                        DefaultSortMap = topCategories.FirstOrDefault()?.DefaultSortMap
                    }),
                new SuperPriceCategoryItemViewModel(
                    new Category
                    {
                        Name = "Суперцены",
                        Type = CategoryType.SuperPrice,
                        DefaultSortMap = topCategories.FirstOrDefault()?.DefaultSortMap
                    })
            };
            foreach (var category in topCategories)
            {
                viewModels.Add(new CategoryItemViewModel(category));
            }

            // Runs over the full list, synthetic entries included, before the reordering below.
            _highlightCategoriesUseCase.Execute(viewModels);
            //перемещаем категорию про Нью Йр в начало
            var ny = viewModels.FirstOrDefault(x => x.CategoryType == CategoryType.NewYear);
            // Only the first NewYear match moves. Remove followed by Insert at 0 places it ahead
            // of the two synthetic entries.
            if (ny != null)
            {
                viewModels.Remove(ny);
                viewModels.Insert(0, ny);
            }

            return Result.Success<List<CategoryItemViewModel>, DomainError>(viewModels);
        }
    }
}

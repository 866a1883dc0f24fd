/*
 * Category and brand lookups that report failure as a DomainError Result. TopCategories takes four
 * bool flags, all defaulting to false. The tree and subcategory queries take a category code, and
 * GetSubCategories alone has no hidden-category flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Ecom;

public interface ICategoryRepository
{
    Task<Result<Brand, DomainError>> Brand(string brandName);

    Task<Result<List<Category>, DomainError>> TopCategories(bool promoOnly = false, bool activeOnly = false,
        bool cashbackOnly = false, bool showHidden = false);

    Task<Result<List<Category>, DomainError>> GetCategoriesTree(string code, bool showHidden = false);
    Task<Result<List<Category>, DomainError>> GetSubCategories(string code);
    Task<Result<List<Category>, DomainError>> GetSubCategoriesSecondLevel(string code, bool isShowHidden = false);
}

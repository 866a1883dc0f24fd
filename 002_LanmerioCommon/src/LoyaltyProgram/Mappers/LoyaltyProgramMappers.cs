/*
 * Converts loyalty-program DTOs from a remote service into the app's domain models and entities,
 * mostly through static Map overloads picked by parameter type, a few of them extension methods.
 * Balance, purchase and transaction mappers total point entries per point type through private
 * helpers that filter a list by type and, for transaction details, by sign. Missing optional
 * values become zeros, empty strings, empty lists or fixed dates rather than staying null. No
 * state is shared; every call builds new objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Helpers.Enums;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Dtos.Balance;
using Lanmerio.Common.LoyaltyProgram.Dtos.Triggers;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.LoyaltyProgram.Mappers;

public static class LoyaltyProgramMappers
{
    /// <summary>
    /// Accepts a null dto: either step that is missing falls back to a default-constructed
    /// instance, so callers always receive non-null StepOne and StepTwo.
    /// </summary>
    public static Loyalty Map(LoyaltyDto dto)
    {
        return new Loyalty
        {
            StepOne = dto?.StepOne != null ? Map(dto.StepOne) : new StepOne(),
            StepTwo = dto?.StepTwo != null ? Map(dto.StepTwo) : new StepTwo(),
        };
    }

    /// <summary>
    /// Unlike the Loyalty overload, this has no null check, so dto must be non-null; it is reached
    /// from the Loyalty overload only after that check.
    /// </summary>
    public static StepOne Map(StepOneDto dto)
    {
        return new StepOne
        {
            IsEnabled = dto.IsEnabled,
            LanmerioPayPopupTexts = dto.LanmerioPayPopupTexts,
            LoyaltyPopupTexts = dto.LoyaltyPopupTexts,
            TimesToShowCount = dto.TimesToShowCount,
        };
    }

    /// <summary>
    /// dto must be non-null. The DTO's singular PositiveBalanceText feeds the model's plural
    /// PositiveBalanceTexts.
    /// </summary>
    public static StepTwo Map(StepTwoDto dto)
    {
        return new StepTwo
        {
            IsEnabled = dto.IsEnabled,
            PositiveBalanceTexts = dto.PositiveBalanceText,
            ZeroBalanceText = dto.ZeroBalanceText,
            APayRefillText = dto.APayRefillText,
            PersonalDataWarningText = dto.PersonalDataWarningText,
            LanmerioPayInfoMessage = dto.LanmerioPayInfoMessage,
            RegistrationSuccessfulText = dto.RegistrationSuccessfulText,
            OnStartTriggerText = dto.OnStartTriggerText
        };
    }

    public static LoyaltyCardEntity Map(LoyaltyProgramBalanceResponseDto dto)
    {
        // Passes Blocked to EnumsMappingHelper as the fallback status for values it cannot map.
        var cardStatus = EnumsMappingHelper.GetMappedValue(dto.Status, LoyaltyCardStatus.Blocked);
        // Each amount sums only the balance entries whose PointsType equals its code. A null
        // Balance or Balances, or no match, gives 0. Example: entries ("AUCH_PT", 10), ("AUCH_PT",
        // 5) and ("EXTRA_PT", 3) give PointsAmount 15, EPointsAmount 3 and StampsAmount 0.
        var entity = new LoyaltyCardEntity
        {
            CardNumber = dto.IdentifierNumber,
            PointsAmount = dto.Balance?.Balances?.Where(b => b.PointsType == "AUCH_PT").Select(b => b.Points).Sum() ?? 0,
            EPointsAmount = dto.Balance?.Balances?.Where(b => b.PointsType == "EXTRA_PT").Select(b => b.Points).Sum() ?? 0,
            StampsAmount = dto.Balance?.Balances?.Where(b => b.PointsType == "STAMP_PT").Select(b => b.Points).Sum() ?? 0,
        };

        entity.CardStatus = cardStatus;

        return entity;
    }

    /// <summary>
    /// A null dto yields an empty entity instead of throwing; otherwise only QrCode is set and
    /// every other field keeps its default.
    /// </summary>
    public static LoyaltyCardEntity Map(this LoyaltyProgramQrCodeResponseDto dto)
    {
        return dto == null ? new LoyaltyCardEntity() :
        new LoyaltyCardEntity
        {
            QrCode = dto.QrCode
        };
    }

    /// <summary>
    /// A missing DateOperation becomes 1 January 1900, and null PointsBalances give zero totals.
    /// The totals net positive and negative entries together. The last five constructor arguments
    /// are fixed: zero, DateTime.MinValue, 0, the comments or an empty string, and false.
    /// </summary>
    public static LoyaltyProgramPurchase Map(LoyaltyProgramPurchaseDto dto)
    {
        return new LoyaltyProgramPurchase(
            dto.TransactionId,
            dto.TransactionNumber,
            dto.OperationType,
            dto.DateOperation ?? new DateTime(1900, 1, 1),
            dto.Total,
            dto.PointsBalances == null ? decimal.Zero : TotalPoints(dto.PointsBalances),
            dto.PointsBalances == null ? decimal.Zero : TotalExpressPoints(dto.PointsBalances),
            dto.PointsBalances == null ? decimal.Zero : TotalStamps(dto.PointsBalances),
            dto.Source,
            TryParseStoreExternalId(dto.StoreExternalId),
            decimal.Zero,
            DateTime.MinValue,
            0,
            dto.Comments ?? string.Empty,
            false
        );
    }

    /// <summary>
    /// dto must be non-null. Added* sum only positive entries and Removed* only negative ones, so
    /// removed amounts stay negative. Example: Points entries +20, -5 and +3 give added 23 and
    /// removed -5. The second argument is always an empty string; null Products become an empty
    /// list.
    /// </summary>
    public static LoyaltyTransactionDetails Map(this TransactionDetailsDto dto)
    {
        return new LoyaltyTransactionDetails(
            dto.TypeName ?? string.Empty,
            string.Empty,
            dto.Date,
            dto.TotalValue.GetValueOrDefault(),
            AddedPoints(dto.PointsBalances),
            AddedExpressPoints(dto.PointsBalances),
            AddedStamps(dto.PointsBalances),
            RemovedPoints(dto.PointsBalances),
            RemovedExpressPoints(dto.PointsBalances),
            RemovedStamps(dto.PointsBalances),
            dto.DelayedPoints.GetValueOrDefault(),
            dto.DelayedPointsBookDate,
            dto.Products?.Select(productDto => Map(productDto)).ToList() ?? new List<LoyaltyProduct>()
        );
    }

    /// <summary>
    /// Each per-type product amount nets every processed entry of that type regardless of sign;
    /// null Quantity, Value and Image become their type defaults.
    /// </summary>
    private static LoyaltyProduct Map(ProductDto dto)
    {
        return new LoyaltyProduct(
            dto.Code,
            dto.Domain,
            ProductPoints(dto.ProcessedPoints),
            ProductExpressPoints(dto.ProcessedPoints),
            ProductStamps(dto.ProcessedPoints),
            dto.Quantity.GetValueOrDefault(),
            dto.Value.GetValueOrDefault(),
            dto.Image.GetValueOrDefault(),
            dto.Name
        );
    }

    /// <summary>
    /// A null PointType is compared as the enum's default value. A null list returns 0 through the
    /// ?? fallback. Only strictly positive Points count, so zero entries are ignored.
    /// </summary>
    private static decimal AddedPoints(List<PointsBalanceDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Points
                            && x.Points is > 0)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    private static decimal AddedExpressPoints(List<PointsBalanceDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.EPoints
                            && x.Points is > 0)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    private static decimal AddedStamps(List<PointsBalanceDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Stamps
                            && x.Points is > 0)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    /// <summary>
    /// Keeps only strictly negative entries, so the result is zero or below and is not converted to
    /// a positive amount.
    /// </summary>
    private static decimal RemovedPoints(List<PointsBalanceDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Points
                            && x.Points is < 0)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    private static decimal RemovedExpressPoints(List<PointsBalanceDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.EPoints
                            && x.Points is < 0)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    private static decimal RemovedStamps(List<PointsBalanceDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Stamps
                            && x.Points is < 0)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    /// <summary>
    /// Nets every entry of the type regardless of sign: +20 and -5 give 15. Here a null list is
    /// already handled by the caller, but the ?? keeps it safe on its own.
    /// </summary>
    private static decimal TotalPoints(List<PointsBalanceDto> dto)
    {
        return dto?
            .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Points)
            .Select(b => b.Points)
            .Sum()
               ?? 0;
    }

    private static decimal TotalExpressPoints(List<PointsBalanceDto> dto)
    {
        return dto?
            .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.EPoints)
            .Select(b => b.Points)
            .Sum()
               ?? 0;
    }

    private static decimal TotalStamps(List<PointsBalanceDto> dto)
    {
        return dto?
            .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Stamps)
            .Select(b => b.Points)
            .Sum()
               ?? 0;
    }

    /// <summary>
    /// Same net-sum rule as the purchase totals, applied to one product's processed points.
    /// </summary>
    private static decimal ProductPoints(List<ProcessedPointDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Points)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    private static decimal ProductStamps(List<ProcessedPointDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.Stamps)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    private static decimal ProductExpressPoints(List<ProcessedPointDto> dto)
    {
        return dto?
                .Where(x => x.PointType.GetValueOrDefault() == ExpirationPointType.EPoints)
                .Select(b => b.Points)
                .Sum()
               ?? 0;
    }

    /// <summary>
    /// Null, empty, non-numeric or out-of-range strings give null instead of throwing; "0042" gives
    /// 42.
    /// </summary>
    private static int? TryParseStoreExternalId(string storeExternalId)
    {
        if (int.TryParse(storeExternalId, out var id))
        {
            return id;
        }

        return null;
    }

    /// <summary>
    /// Direct field copy; dto must be non-null.
    /// </summary>
    public static ExpirationPointsEntity Map(LoyaltyExpirationPointsResponseDto dto)
    {
        return new ExpirationPointsEntity
        {
            Points = dto.Points,
            ExpirationDate = dto.ExpirationDate,
            PointType = dto.PointType
        };
    }

    /// <summary>
    /// Entries without a BookDate are dropped before BookDate.Value is read, which would otherwise
    /// throw. Points are divided by 100m, so 250 becomes 2.5. DelayedPoints itself must be
    /// non-null.
    /// </summary>
    public static DelayedPointsEntity Map(LoyaltyDelayedPointsDTO dto)
    {
        return new DelayedPointsEntity(dto.DelayedPoints.Where(e => e.BookDate.HasValue).Select(e => new DelayedPointsEntryEntity
        {
            Points = e.Points / 100m,
            TransactionNumber = e.TransactionNumber,
            BookDate = e.BookDate.Value,
            CustomerId = e.CustomerId,
            PointsType = e.PointsType,
            PointsTypeName = e.PointsTypeName,
            TransactionDate = e.TransactionDate,
            TransactionId = e.TransactionId,
        }).ToList());
    }

    /// <summary>
    /// Null Segments become an empty list. The Select is not materialized, so segments are built
    /// each time the result's sequence is enumerated.
    /// </summary>
    public static LoyaltyProgramSocialStatusResponse Map(LoyaltyProgramSocialStatusResponseDto dto) =>
        new(
            dto.Segments?.Select(x => new LoyaltyProgramSocialStatusSegment(x.Code, x.Id)) ?? new List<LoyaltyProgramSocialStatusSegment>(),
            dto.Code, dto.Value);

    /// <summary>
    /// Iterator method: it yields none, one or both names in this fixed order. Because it runs
    /// lazily, a null userCategories throws only once the result is enumerated.
    /// </summary>
    public static IEnumerable<string> GetCategoriesDtoNames(LoyaltyUserCategoriesEntity userCategories)
    {
        if (userCategories.IsOldUser)
        {
            yield return "old_user";
        }

        if (userCategories.IsRetired)
        {
            yield return "retired";
        }     
    }

    /// <summary>
    /// Passes title and description straight through; greetingDto must be non-null.
    /// </summary>
    public static LoyaltyPersonalizedGreetingEntity Map(LoyaltyProgramGreetingDto greetingDto)
    {
        return new(greetingDto.Title,
                   greetingDto.Description);
    }
}

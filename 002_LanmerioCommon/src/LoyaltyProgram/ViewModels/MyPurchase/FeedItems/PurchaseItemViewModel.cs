/*
 * Turns one loyalty purchase record into display values for a feed row. GetOperationType maps the
 * raw operation type plus Source, Stamps, Points and Comments to a finer type. The name, the
 * amount and the order label are all derived from that type. Amount formatting depends on the
 * type: money for purchases and orders, signed stamp counts, or signed points. Every property is
 * recomputed from the record on each read.
 */
using System;
using System.Linq;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;

public class PurchaseItemViewModel(LoyaltyProgramPurchase loyaltyProgramPurchase) : FeedItemViewModel
{
    /// <summary>
    /// Starts false, so stamp rows stay hidden until the owner sets ShouldDisplayStamps.
    /// </summary>
    private bool _shouldDisplayStamps;

    public LoyaltyProgramPurchase LoyaltyProgramPurchase { get; } = loyaltyProgramPurchase;

    /// <summary>
    /// A raw Purchase whose Source is one of these codes is shown as an Order.
    /// </summary>
    private string[] _orderSources = { "W", "M", "D", "R", "O" };

    public bool ShouldDisplayStamps
    {
        get => _shouldDisplayStamps;
        set
        {
            if (_shouldDisplayStamps == value)
            {
                return;
            }

            _shouldDisplayStamps = value;
            // HasStamps depends on this flag, so both properties are notified.
            RaisePropertyChanged(nameof(HasStamps));
            RaisePropertyChanged(nameof(ShouldDisplayStamps));
        }
    }

    public string TransactionId => LoyaltyProgramPurchase.TransactionId.ToString();
    public int? StoreExternalId => LoyaltyProgramPurchase.StoreExternalId;
    public DateTime OperationTime => LoyaltyProgramPurchase.OperationTime;
    public QualifiedLoyaltyOperationType OperationType => GetOperationType();

    public string OperationName => GetOperationName();
    public string FormattedTime => LoyaltyProgramPurchase.OperationTime.ToString("dd.MM.yyyy, HH:mm");

    /// <summary>
    /// Only Purchase gives "Покупка". Every other type, Order included, gives the order label with
    /// TransactionId.
    /// </summary>
    public string FormattedDelayedPointsOrder =>
        $"{(OperationType == QualifiedLoyaltyOperationType.Purchase ? "Покупка" : $"Заказ №{LoyaltyProgramPurchase.TransactionId}")}";

    public string FormattedDelayedPointsTime => $" от {LoyaltyProgramPurchase.OperationTime:dd.MM.yyyy}";

    public string Amount => OperationAmount();
    /// <summary>
    /// Always two decimals: 5 gives "+5.00", -3.5 gives "-3.50", and 0 gives plain "0".
    /// </summary>
    public string Points => NumberWithSignAndDecimal(LoyaltyProgramPurchase.Points);
    public bool HasPoints => LoyaltyProgramPurchase.Points != decimal.Zero;
    public string EPoints => NumberWithSignAndDecimal(LoyaltyProgramPurchase.EPoints);
    public bool HasEPoints => LoyaltyProgramPurchase.EPoints != decimal.Zero;
    public string Stamps => NumberWithSign(LoyaltyProgramPurchase.Stamps);

    /// <summary>
    /// Needs both a non-zero stamp count and the display flag.
    /// </summary>
    public bool HasStamps => LoyaltyProgramPurchase.Stamps != decimal.Zero && ShouldDisplayStamps;

    public string DelayedPointsOperationName => "Начисление баллов";

    /// <summary>
    /// The "+" is added whatever the sign of DelayedPoints.
    /// </summary>
    public string DelayedPoints =>
        "+" + LoyaltyProgramPurchase.DelayedPoints.ToPointsString();

    public bool HasDelayedPoints => LoyaltyProgramPurchase.DelayedPoints != decimal.Zero;

    public bool IsOrderOrPurchase =>
        OperationType is QualifiedLoyaltyOperationType.Order or QualifiedLoyaltyOperationType.Purchase;

    /// <summary>
    /// Example: PointsIncome with Stamps 0 and Points -50 skips both stamp arms and ends as
    /// PointsGivenAway. Points 0 does the same, because only Points &gt; 0 gives PointsRecieved.
    /// For PurchaseReturn the Comments checks are exact string equality. So "баллы за игру" with
    /// non-zero stamps falls through to StampsCorrecred.
    /// </summary>
    private QualifiedLoyaltyOperationType GetOperationType()
    {
        return LoyaltyProgramPurchase.OperationType switch
        {
            LoyaltyPurchaseOperationTypeDto.Purchase => _orderSources.Contains(LoyaltyProgramPurchase.Source)
                ? QualifiedLoyaltyOperationType.Order
                : QualifiedLoyaltyOperationType.Purchase,
            LoyaltyPurchaseOperationTypeDto.Undefined => QualifiedLoyaltyOperationType.Undefined,
            LoyaltyPurchaseOperationTypeDto.PointsIncome => (LoyaltyProgramPurchase.Stamps > 0)
                ? QualifiedLoyaltyOperationType.StampsRecieved
                : (LoyaltyProgramPurchase.Stamps < 0)
                    ? QualifiedLoyaltyOperationType.StampsGivenAway
                    : LoyaltyProgramPurchase.Points > 0
                        ? QualifiedLoyaltyOperationType.PointsRecieved
                        : QualifiedLoyaltyOperationType.PointsGivenAway,
            LoyaltyPurchaseOperationTypeDto.PurchaseReturn => LoyaltyProgramPurchase.Comments == "баллы за игру" &&
                                                              LoyaltyProgramPurchase.Stamps == 0
                ? QualifiedLoyaltyOperationType.GamePoints
                : (LoyaltyProgramPurchase.Comments == "марки за игру") && (LoyaltyProgramPurchase.Stamps != 0)
                    ? QualifiedLoyaltyOperationType.GameStamps
                    : LoyaltyProgramPurchase.Stamps == 0
                        ? QualifiedLoyaltyOperationType.PointsCorrected
                        : QualifiedLoyaltyOperationType.StampsCorrecred,
            LoyaltyPurchaseOperationTypeDto.PointsExpiration => LoyaltyProgramPurchase.Stamps == 0
                ? QualifiedLoyaltyOperationType.PointsExpired
                : QualifiedLoyaltyOperationType.StampsExpired,
            LoyaltyPurchaseOperationTypeDto.Order => QualifiedLoyaltyOperationType.Order,
            _ => QualifiedLoyaltyOperationType.Undefined,
        };
    }

    /// <summary>
    /// Points-type rows show Points when it is non-zero and otherwise EPoints. Undefined and any
    /// other type show an empty string.
    /// </summary>
    private string OperationAmount()
    {
        switch (OperationType)
        {
            case QualifiedLoyaltyOperationType.Purchase:
            case QualifiedLoyaltyOperationType.Order:
                return LoyaltyProgramPurchase.Total.GetFormattedMoneyAmount(OperationType);
            case QualifiedLoyaltyOperationType.StampsCorrecred:
            case QualifiedLoyaltyOperationType.StampsRecieved:
            case QualifiedLoyaltyOperationType.StampsExpired:
            case QualifiedLoyaltyOperationType.StampsGivenAway:
            case QualifiedLoyaltyOperationType.GameStamps:
                return NumberWithSign(LoyaltyProgramPurchase.Stamps);
            case QualifiedLoyaltyOperationType.PointsRecieved:
            case QualifiedLoyaltyOperationType.PointsGivenAway:
            case QualifiedLoyaltyOperationType.PointsCorrected:
            case QualifiedLoyaltyOperationType.PointsExpired:
            case QualifiedLoyaltyOperationType.GamePoints:
                return NumberWithSignAndOptionalTwoDigitDecimal(HasPoints
                    ? LoyaltyProgramPurchase.Points
                    : LoyaltyProgramPurchase.EPoints);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// "#,#.#" groups thousands and keeps at most one decimal. So 1234.56 gives "+1,234.6" when the
    /// current culture groups with commas, and 0 gives "0".
    /// </summary>
    private string NumberWithSign(decimal x) =>
        x > 0 ? $"+{x:#,#.#}" : (x < 0) ? $"{x:#,#.#}" : "0";

    /// <summary>
    /// Fractional values keep two decimals, so 12.5 gives "+12.50". Whole values are grouped
    /// without decimals, so 1500 gives "+1,500".
    /// </summary>
    private string NumberWithSignAndOptionalTwoDigitDecimal(decimal x)
    {
        if (x % 1 != 0)
        {
            return NumberWithSignAndDecimal(x);
        }

        return x > 0 ? $"+{x:#,##}" : (x < 0) ? $"{x:#,##}" : "0";
    }


    private string NumberWithSignAndDecimal(decimal x) =>
        x > 0 ? $"+{x:0.00}" : (x < 0) ? $"{x:0.00}" : "0";

    /// <summary>
    /// The switch has no default arm, so an operation type not listed here throws
    /// SwitchExpressionException.
    /// </summary>
    private string GetOperationName() =>
        OperationType switch
        {
            QualifiedLoyaltyOperationType.PointsRecieved => "Перевод баллов",
            QualifiedLoyaltyOperationType.PointsGivenAway => "Перевод баллов",
            QualifiedLoyaltyOperationType.Undefined => string.Empty,
            QualifiedLoyaltyOperationType.StampsRecieved => "Вам подарили марки",
            QualifiedLoyaltyOperationType.StampsGivenAway => "Вы подарили марки",
            QualifiedLoyaltyOperationType.Purchase => "Покупка",
            QualifiedLoyaltyOperationType.PointsCorrected => "Корректировка баллов",
            QualifiedLoyaltyOperationType.StampsCorrecred => "Корректировка марок",
            QualifiedLoyaltyOperationType.PointsExpired => "Сгорание баллов",
            QualifiedLoyaltyOperationType.StampsExpired => "Сгорание марок. Акция завершена",
            QualifiedLoyaltyOperationType.Order => "Заказ",
            QualifiedLoyaltyOperationType.GamePoints => "Баллы за игру",
            QualifiedLoyaltyOperationType.GameStamps => "Марки за игру",
        };
}

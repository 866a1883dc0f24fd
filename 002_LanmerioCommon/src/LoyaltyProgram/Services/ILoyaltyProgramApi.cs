/*
 * Describes the loyalty HTTP endpoints as a Refit interface: each method becomes one request, and
 * the JSON reply is deserialized into the return type. Every route carries the fixed channel=M
 * query value. Every call sends token80 as the access_token header, and all methods except QrCode
 * also declare a JSON Content-Type.
 */
using Refit;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using System.Collections.Generic;
using System.Threading;
using Lanmerio.Common.LoyaltyProgram.Dtos.Balance;
using System.Threading.Tasks;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public interface ILoyaltyProgramApi
{
    [Get("/balance?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<LoyaltyProgramBalanceResponseDto> Balance(
        [Header("access_token")]
        string token80,
        CancellationToken token);

    [Get("/qr?channel=M")]
    Task<LoyaltyProgramQrCodeResponseDto> QrCode(
        [Header("access_token")]
        string token80,
        CancellationToken token);

    /// <summary>
    /// Sends the LoyaltyCardBlockDto serialized as the JSON body. BlockAndReissueCard below sends
    /// its data only in headers but returns the same response type.
    /// </summary>
    [Post("/card-blocking?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<LoyaltyProgramBlockCardResponseDto> BlockCard(
        [Header("access_token")]
        string token80,
        [Body] LoyaltyCardBlockDto request,
        CancellationToken token);

    /// <summary>
    /// The card number and the secret code are sent as the identifierNo and identifierSecretNo
    /// request headers, not in a body.
    /// </summary>
    [Post("/card-merge?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<LoyaltyProgramBlockCardResponseDto> BlockAndReissueCard(
        [Header("access_token")]
        string token80,
        [Header("identifierNo")]
        string cardNumber,
        [Header("identifierSecretNo")]
        string cardCvvNumber,
        CancellationToken token);

    [Get("/history?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<IEnumerable<LoyaltyProgramPurchaseDto>> Purchases(
        [Header("access_token")]
        string token80,
        CancellationToken token);

    /// <summary>
    /// Refit fills the {transactionId} route placeholder from the parameter with the same name, so
    /// that parameter needs no attribute.
    /// </summary>
    [Get("/transaction-details/{transactionId}?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<TransactionDetailsDto> TransactionDetails(
        [Header("access_token")]
        string token80,
        string transactionId,
        CancellationToken token);

    [Get("/points-expiration?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<IEnumerable<LoyaltyExpirationPointsResponseDto>> ExpirationPoints(
        [Header("access_token")]
        string token80,
        CancellationToken token);

    [Get("/delayed-points?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<LoyaltyDelayedPointsDTO> DelayedPoints(
        [Header("access_token")]
        string token80,
        CancellationToken token);

    /// <summary>
    /// The body is typed as object, so Refit serializes whatever runtime type the caller passes,
    /// and the compiler does not check its shape.
    /// </summary>
    [Post("/profile/enrollment?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<LoyaltyEnrollmentDto> Enrollment(
        [Header("access_token")]
        string token80,
        [Body] object request,
        CancellationToken token);

    [Get("/social-status?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<LoyaltyProgramSocialStatusResponseDto> SocialStatus(
        [Header("access_token")]
        string token80,
        CancellationToken token);

    /// <summary>
    /// Both transfer methods post to the same /transfer route and carry the phone number and amount
    /// as headers. The stamps variant adds only the pointsType header, so the two requests differ
    /// by that header alone.
    /// </summary>
    [Post("/transfer?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<PointsTransferResponseDto> PointsTransferToAnotherUser(
        [Header("access_token")]
        string token80,
        [Header("phoneNo")]
        long phoneNumber,
        [Header("pointsAmount")]
        int pointsAmount,
        CancellationToken token);

    [Post("/transfer?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<PointsTransferResponseDto> StampsTransferToAnotherUser(
        [Header("access_token")]
        string token80,
        [Header("phoneNo")]
        long phoneNumber,
        [Header("pointsAmount")]
        int pointsAmount,
        [Header("pointsType")]
        string pointsType,
        CancellationToken token);

    /// <summary>
    /// The fund transfer uses its own /transferfund route and carries only the amount, with no
    /// phone number header.
    /// </summary>
    [Post("/transferfund?channel=M")]
    [Headers("Content-Type: application/json")]
    Task<PointsTransferResponseDto> PointsTransferToLanmerioFund(
        [Header("access_token")]
        string token80,
        [Header("pointsAmount")]
        int pointsAmount,
        CancellationToken token);
}

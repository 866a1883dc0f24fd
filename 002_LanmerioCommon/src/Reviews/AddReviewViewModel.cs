/*
 * Backs the screen where a user rates a product, writes a comment, attaches up to five photos and
 * submits a review. Most texts are fixed getters, while validation flags are computed on read, so
 * each setter raises change notifications for every derived property that depends on it.
 * Submission runs through SendReview: validate rating and comment, upload photos via SendPhotos,
 * create the review through ReviewsEcomService, then post it to ReviewsMneniyaService. The success
 * dialog appears only after both calls succeed, and its button triggers CloseCommand. Navigation
 * happens by triggering the public UICommands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CSharpFunctionalExtensions;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet;
using Microsoft.Maui.ApplicationModel;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;

namespace Lanmerio.Common.Reviews
{
  public partial class AddReviewViewModel : ScreenViewModel
  {
    /// <summary>
    /// Holds the product under review; the image, title and IDs used for display and for both
    /// requests come from it.
    /// </summary>
    private readonly Parameter _parameter;
    private readonly ReviewsEcomService _reviewsEcomService;
    private readonly ReviewsMneniyaService _reviewsMneniyaService;
    /// <summary>
    /// Default while editing; SendReview sets InProgress and returns to Default on every failure,
    /// but leaves it InProgress on success while the closing dialog is shown.
    /// </summary>
    private VisualState state = VisualState.Default;
    private int rating;
    private bool ratingErrorVisibility;
    private string comment = string.Empty;
    /// <summary>
    /// Set on the first send attempt and never reset; comment errors stay hidden and the button
    /// ignores comment length until then.
    /// </summary>
    private bool sendButtonWasPressedFirstTime;
    private bool termsAcceptedChecked;
    private ObservableRangeCollection<MediaFile> mediaFiles = new ObservableRangeCollection<MediaFile>();
    private readonly IInfoMessageService _infoMessageService;
    private readonly IUserContext _userContext;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
    private readonly IAdminContext _adminContext;

    public UICommand CloseCommand { get; } = new UICommand();

    public UICommand<DynamicFeedbackViewModel.Parameter> GoToFeedbackCommand { get; } = new UICommand<DynamicFeedbackViewModel.Parameter>();

    public UICommand GoToSupportChatCommand { get; } = new UICommand();

    public UICommand<InfoPageViewModel.Parameter> OpenInfoPageCommand { get; } = new UICommand<InfoPageViewModel.Parameter>();

    public UICommand UploadImageCommand { get; } = new UICommand();

    public UICommand SendReviewCommand { get; } = new UICommand();

    public AddReviewViewModel(
      Parameter parameter,
      ReviewsEcomService reviewsEcomService,
      ReviewsMneniyaService reviewsMneniyaService,
      IInfoMessageService infoMessageService,
      IUserContext userContext,
      IEcomImageLinkProvider ecomImageLinkProvider,
      IAdminContext adminContext)
    {
      this._parameter = parameter;
      this._reviewsEcomService = reviewsEcomService;
      this._reviewsMneniyaService = reviewsMneniyaService;
      this._infoMessageService = infoMessageService;
      this._userContext = userContext;
      this._ecomImageLinkProvider = ecomImageLinkProvider;
      this._adminContext = adminContext;
      // Both commands run their tasks through PerformDebouncingTask, and the subscriptions are
      // registered with CloseDisposable for disposal.
      this.UploadImageCommand.PerformDebouncingTask<System.Reactive.Unit>(this.UploadImage, null).Subscribe<System.Reactive.Unit>().AddTo(this.CloseDisposable);
      this.SendReviewCommand.PerformDebouncingTask<System.Reactive.Unit>(this.SendReview, null).Subscribe<System.Reactive.Unit>().AddTo(this.CloseDisposable);
    }

    public VisualState State
    {
      get
      {
        return this.state;
      }
      set
      {
        if (this.state == value)
          return;
        this.state = value;
        this.RaisePropertyChanged(nameof (State));
      }
    }

    public string Title
    {
      get
      {
        return "Поделитесь Вашими\nвпечатлениями о товаре";
      }
    }

    public string ProductImageUrl
    {
      get
      {
        // Prefers the product's main Image id; without one it falls back to the first Media id,
        // and a null Media list gives no id. An empty Media list gives FirstOrDefault's 0, not
        // null: Image null with Media [42, 7] builds the link for 42, with Media [] it builds the
        // link for 0.
        int? imageId;
        if (this._parameter.Product.Image == null)
        {
          List<int> media = this._parameter.Product.Media;
          imageId = media != null ? new int?(media.FirstOrDefault<int>()) : new int?();
        }
        else
          imageId = (int?)this._parameter.Product.Image.Id;
        int? productImageId = imageId;
        // The id is widened to long? for BuildLink, and a null link becomes an empty string.
        return this._ecomImageLinkProvider.BuildLink(productImageId.HasValue ? new long?((long) productImageId.GetValueOrDefault()) : new long?()) ?? "";
      }
    }

    public string ProductName
    {
      get
      {
        return this._parameter.Product.Title ?? "";
      }
    }

    public string RateProductText
    {
      get
      {
        return "Поставьте оценку*";
      }
    }

    public int Rating
    {
      get
      {
        return this.rating;
      }
      set
      {
        if (this.rating == value)
          return;
        this.rating = value;
        // HasRating is derived from Rating, so it is notified together with it.
        this.RaisePropertyChanged("HasRating");
        this.RaisePropertyChanged(nameof (Rating));
      }
    }

    public bool HasRating
    {
      get
      {
        // 0 means no star chosen yet; SendReview refuses to submit in that case.
        return this.Rating != 0;
      }
    }

    public string RatingErrorText
    {
      get
      {
        return "Оставьте отзыв";
      }
    }

    public bool RatingErrorVisibility
    {
      get
      {
        return this.ratingErrorVisibility;
      }
      set
      {
        if (this.ratingErrorVisibility == value)
          return;
        this.ratingErrorVisibility = value;
        this.RaisePropertyChanged(nameof (RatingErrorVisibility));
      }
    }

    public string LengthInformerText
    {
      get
      {
        return string.Format("Комментарий к отзыву должен содержать от {0} до {1} символов", this.MinCommentLength, this.MaxCommentLength);
      }
    }

    public string CommentText
    {
      get
      {
        return "Комментарий*";
      }
    }

    public string CounterText
    {
      get
      {
        // Below the minimum the counter shows progress toward it, otherwise progress against the
        // maximum: 4 characters gives "4 / 10", 25 gives "25/2000".
        return this.CurrentCommentLength >= this.MinCommentLength ? string.Format("{0}/{1}", this.CurrentCommentLength, this.MaxCommentLength) : string.Format("{0} / {1}", this.CurrentCommentLength, this.MinCommentLength);
      }
    }

    public string Comment
    {
      get
      {
        return this.comment;
      }
      set
      {
        if (string.Equals(this.comment, value, StringComparison.Ordinal))
          return;
        this.comment = value;
        // Every property notified here is computed from Comment on read, so each must be raised
        // for bindings to refresh.
        this.RaisePropertyChanged("CurrentCommentLength");
        this.RaisePropertyChanged("CounterText");
        this.RaisePropertyChanged("CommentLengthOutOfBounds");
        this.RaisePropertyChanged("CommentErrorVisibility");
        this.RaisePropertyChanged("SendReviewButtonEnabled");
        this.RaisePropertyChanged(nameof (Comment));
      }
    }

    public int MinCommentLength
    {
      get
      {
        return 10;
      }
    }

    public int MaxCommentLength
    {
      get
      {
        return 2000;
      }
    }

    public int CurrentCommentLength
    {
      get
      {
        // Counts text elements of the trimmed comment, so a letter with a combining accent counts
        // once and surrounding spaces do not count; "  hello  " counts 5.
        return StringInfo.ParseCombiningCharacters(this.Comment.Trim()).Count<int>();
      }
    }

    public bool CommentLengthOutOfBounds
    {
      get
      {
        int commentLength = this.CurrentCommentLength;
        // Both bounds are inclusive: 10 and 2000 characters pass, 9 and 2001 fail.
        return commentLength < this.MinCommentLength || commentLength > this.MaxCommentLength;
      }
    }

    public string CommentErrorText
    {
      get
      {
        return string.Format("Введите от {0} до {1} символов", this.MinCommentLength, this.MaxCommentLength);
      }
    }

    public bool CommentErrorVisibility
    {
      get
      {
        // Errors show only after the first send attempt, so an empty form is not flagged while the
        // user is still typing.
        return this.SendButtonWasPressedFirstTime && this.CommentLengthOutOfBounds;
      }
    }

    public bool SendButtonWasPressedFirstTime
    {
      get
      {
        return this.sendButtonWasPressedFirstTime;
      }
      set
      {
        if (this.sendButtonWasPressedFirstTime == value)
          return;
        this.sendButtonWasPressedFirstTime = value;
        this.RaisePropertyChanged("CommentErrorVisibility");
        this.RaisePropertyChanged("SendReviewButtonEnabled");
        this.RaisePropertyChanged(nameof (SendButtonWasPressedFirstTime));
      }
    }

    public string AddPhotosText
    {
      get
      {
        return "Добавьте фотографии";
      }
    }

    public string AddFileText
    {
      get
      {
        return "Прикрепить файл";
      }
    }

    public string LimitationsWarningText
    {
      get
      {
        return "До 5 фотографий, каждое не более 20 Мб в формате JPG, JPEG, PNG";
      }
    }

    public bool SendReviewButtonEnabled
    {
      get
      {
        // The terms checkbox is always required. Before the first press the comment length is
        // ignored, so that press can reveal the errors; after it an out-of-range comment disables
        // the button. Rating is not checked here; SendReview checks it.
        return this.TermsAcceptedChecked && (!this.SendButtonWasPressedFirstTime || !this.CommentLengthOutOfBounds);
      }
    }

    public bool TermsAcceptedChecked
    {
      get
      {
        return this.termsAcceptedChecked;
      }
      // Private setter; only OnAcceptanceTap changes it, and each change refreshes the button
      // state.
      private set
      {
        if (this.termsAcceptedChecked == value)
          return;
        this.termsAcceptedChecked = value;
        this.RaisePropertyChanged("SendReviewButtonEnabled");
        this.RaisePropertyChanged(nameof (TermsAcceptedChecked));
      }
    }

    public string SendReviewButtonText
    {
      get
      {
        return "Разместить отзыв";
      }
    }

    public LinkedText ChatBotText
    {
      get
      {
        // The second argument is the tappable part of the sentence, and ShowChatBot is the action
        // passed with it.
        return new LinkedText("Если ваш отзыв затрагивает темы, которые не относятся к данному товару, просим перейти в {0} для быстрого решения вашего вопроса", "чат-бот", new Action(this.ShowChatBot));
      }
    }

    private void ShowChatBot()
    {
      // The admin app config decides the route: support chat when enabled, otherwise the feedback
      // form opened in its topic-and-category state.
      if (this._adminContext.AppConfig.IsChatEnabled)
        this.GoToSupportChatCommand.Trigger();
      else
        this.GoToFeedbackCommand.Trigger(new DynamicFeedbackViewModel.Parameter(FeedbackState.WithTopicAndCategory, new ForCase?()));
    }

    public string SuccessSentTitle
    {
      get
      {
        return "Спасибо за отзыв!";
      }
    }

    public string SuccessSentMessage
    {
      get
      {
        return "Мы опубликуем его\nпосле модерации";
      }
    }

    public string SuccessSentButtonText
    {
      get
      {
        return "Понятно";
      }
    }

    public string ErrorTitle
    {
      get
      {
        return "Произошла ошибка";
      }
    }

    public string ErrorReviewSendingMessage
    {
      get
      {
        return "Отзыв не отправлен";
      }
    }

    public string ErrorPhotosSendingMessage
    {
      get
      {
        return "Не удалось отправить фотографии";
      }
    }

    public string ErrorFileTooLargeMessage
    {
      get
      {
        return "Размер файла превышает 20 Мб";
      }
    }

    public string ErrorCloseButtonText
    {
      get
      {
        return "Закрыть";
      }
    }

    public bool HasMediaFiles
    {
      get
      {
        // Read fresh on each access, so callers that change MediaFiles in place must raise
        // HasMediaFiles themselves.
        return this.MediaFiles.Count > 0;
      }
    }

    public ObservableRangeCollection<MediaFile> MediaFiles
    {
      get
      {
        return this.mediaFiles;
      }
      set
      {
        // Only replacing the whole collection notifies here; Add and Remove on the existing
        // collection go through UploadImage and OnRemoveMediaFile, which raise the notifications
        // manually.
        if (object.Equals(this.mediaFiles, value))
          return;
        this.mediaFiles = value;
        this.RaisePropertyChanged("HasMediaFiles");
        this.RaisePropertyChanged(nameof (MediaFiles));
      }
    }

    public LinkedText ReviewRulesLinkedText
    {
      get
      {
        return new LinkedText("Я прочитал(а) и согласен(согласна) с правилами публикации отзывов. Я проинформирован(а) о том, что запрещено оставлять персональные данные в тексте отзыва и на фотографиях.", "правилами публикации отзывов", new Action(this.ShowReviewRules));
      }
    }

    private void ShowReviewRules()
    {
      // The review-rules link opens the info page of type PrivacyPolicy.
      this.OpenInfoPageCommand.Trigger(new InfoPageViewModel.Parameter(InfoType.PrivacyPolicy));
    }

    public void OnAcceptanceTap(bool isChecked)
    {
      // The view passes the checkbox's new state; the private setter ignores repeats.
      this.TermsAcceptedChecked = isChecked;
    }

    private async System.Threading.Tasks.Task UploadImage()
    {
      // With five photos attached a tap does nothing, matching the five-photo limit in
      // LimitationsWarningText.
      if (this.MediaFiles.Count >= 5)
        return;
      // Storage read permission is tried first; only an explicit Denied falls through to Media
      // permission, and any result other than Granted then aborts.
      PermissionStatus status = await Lanmerio.Common.Extensions.PermissionExtensions.CheckOrRequestAsync<Permissions.StorageRead>();
      if (status == PermissionStatus.Denied)
        status = await Lanmerio.Common.Extensions.PermissionExtensions.CheckOrRequestAsync<Permissions.Media>();
      if (status != PermissionStatus.Granted)
        return;
      await CrossMedia.Current.Initialize();
      if (!CrossMedia.Current.IsPickPhotoSupported)
        return;
      // A null file means nothing was picked.
      MediaFile file = await CrossMedia.Current.PickPhotoAsync(null, new System.Threading.CancellationToken());
      if (file == null)
        return;
      // The stream is opened only to read its size and is closed at once; SendPhotos reopens the
      // file by path at send time.
      Stream stream = file.GetStream();
      long length = stream.Length;
      stream.Dispose();
      long num = length;
      // 20971520 bytes is 20 × 1024 × 1024; a file of exactly that size is accepted, one byte more
      // shows the size error dialog.
      if (num > 20971520L)
      {
        await this._infoMessageService.ShowDialogAsync(this.ErrorTitle, this.ErrorFileTooLargeMessage, new AlertButton()
        {
          Title = this.ErrorCloseButtonText,
          Action = null,
          Type = ActionType.Positive
        });
      }
      else
      {
        this.MediaFiles.Add(file);
        if (Lanmerio.Common.Extensions.ListExtensions.IsNullOrEmpty<MediaFile>(this.MediaFiles))
          return;
        // The collection was changed in place, so both bindings are notified explicitly.
        this.RaisePropertyChanged("MediaFiles");
        this.RaisePropertyChanged("HasMediaFiles");
      }
    }

    public void OnRemoveMediaFile(MediaFile mediaFile)
    {
      // Removal is by reference; the notifications are raised even if the file was not in the
      // list.
      this.MediaFiles.Remove(mediaFile);
      this.RaisePropertyChanged("MediaFiles");
      this.RaisePropertyChanged("HasMediaFiles");
    }

    private async System.Threading.Tasks.Task SendReview()
    {
      // Marks the first attempt, which shows comment errors and switches SendReviewButtonEnabled
      // to its strict rule.
      this.SendButtonWasPressedFirstTime = true;
      // The rating error is recomputed on each press, so it clears once a rating has been chosen.
      this.RatingErrorVisibility = !this.HasRating;
      // Validation returns before State changes, so invalid input never shows progress.
      if (this.RatingErrorVisibility || this.CommentErrorVisibility)
        return;
      this.State = VisualState.InProgress;
      List<int> imageIds = new List<int>();
      if (this.MediaFiles.Count > 0)
      {
        // At least one photo was attached, so an empty ID list can only mean the upload failed.
        imageIds = await this.SendPhotos();
        if (imageIds.Count == 0)
        {
          await this._infoMessageService.ShowDialogAsync(this.ErrorTitle, this.ErrorPhotosSendingMessage, new AlertButton()
          {
            Title = this.ErrorCloseButtonText,
            Action = null,
            Type = ActionType.Positive
          });
          this.State = VisualState.Default;
          return;
        }
      }
      // AgreementTime is UTC with six fractional second digits and a literal Z; GimaId uses the
      // product's numeric id.
      ReviewCreateRequestDto reviewCreateRequestDto = new ReviewCreateRequestDto()
      {
        GimaId = this._parameter.Product.GimaIdInt,
        Channel = new Channel?(Channel.Online),
        Rate = new int?(this.Rating),
        Review = this.Comment,
        Images = imageIds,
        AgreementTime = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ffffffZ")
      };
      // First of two submissions; on failure nothing is sent to the second service.
      CSharpFunctionalExtensions.Result<AddReviewResponseDto, Lanmerio.Common.Base.Errors.Domain.DomainError> addReviewResult = await this._reviewsEcomService.Create(reviewCreateRequestDto);
      if (addReviewResult.IsFailure)
      {
        await this._infoMessageService.ShowDialogAsync(this.ErrorTitle, this.ErrorReviewSendingMessage, new AlertButton()
        {
          Title = this.ErrorCloseButtonText,
          Action = null,
          Type = ActionType.Positive
        });
        this.State = VisualState.Default;
      }
      else
      {
        // The second submission is keyed by brand and the product's GimaId string, and runs only
        // after the first has succeeded.
        string brand = "YOUR_MNENIYA_BRAND_ID";
        string articul = this._parameter.Product.GimaId;
        // AuthorName falls back to empty without a profile, Pros and Cons are fixed dashes,
        // Recommends is false and Date is local time in the current culture's default format.
        AddReviewRequestDto reviewRequest = new AddReviewRequestDto()
        {
          Token = "YOUR_MNENIYA_TOKEN",
          AuthorName = this._userContext.Profile?.FirstName ?? string.Empty,
          AuthorEmail = "reviews@mail.example",
          ReviewText = this.Comment,
          Pros = "-",
          Cons = "-",
          Rate = this.Rating,
          Date = DateTimeOffset.Now.ToString(),
          Recommends = new bool?(false),
          ProductName = this._parameter.Product.Title,
          ProductUrl = string.Empty
        };
        CSharpFunctionalExtensions.Result<AddReviewResponseDto, Lanmerio.Common.Base.Errors.Domain.DomainError> result = await this._reviewsMneniyaService.AddReview(brand, articul, reviewRequest);
        // A failure here shows the same error dialog even though the first call has already
        // created the review.
        if (result.IsFailure)
        {
          await this._infoMessageService.ShowDialogAsync(this.ErrorTitle, this.ErrorReviewSendingMessage, new AlertButton()
          {
            Title = this.ErrorCloseButtonText,
            Action = null,
            Type = ActionType.Positive
          });
          // On success State stays InProgress, and the dialog's button action triggers
          // CloseCommand.
          this.State = VisualState.Default;
        }
        else
          await this._infoMessageService.ShowDialogAsync(this.SuccessSentTitle, this.SuccessSentMessage, new AlertButton()
          {
            Title = this.SuccessSentButtonText,
            Action = () => this.CloseCommand.Trigger(),
            Type = ActionType.Positive
          });
      }
    }

    /// <summary>
    /// Navigation argument carrying the product to review.
    /// </summary>
    public class Parameter
    {
      public Product Product { get; }

      public Parameter(Product product)
      {
        this.Product = product;
      }
    }
  }
}

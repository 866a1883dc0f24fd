/*
 * Uploads the picked photos as one multipart request and turns the reply into image IDs for the
 * review request. SendReview calls it only when MediaFiles is non-empty and treats an empty list
 * as failure, so every failure path here returns an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Common;
using Plugin.Media.Abstractions;
using Refit;

namespace Lanmerio.Common.Reviews
{
  public partial class AddReviewViewModel
  {
    private async Task<List<int>> SendPhotos()
    {
      // Each picked file is opened before the upload, and the finally block disposes all of them
      // whether the upload succeeds, fails or throws.
      List<FileStream> list = this.MediaFiles.Select(file => new FileStream(file.Path, FileMode.Open)).ToList();
      try
      {
        List<StreamPart> streamPart = list.Select(stream => new StreamPart(stream, stream.Name, "application/x-binary", null)).ToList();
        CSharpFunctionalExtensions.Result<UploadImagesResponseDto, Lanmerio.Common.Base.Errors.Domain.DomainError> result = await this._reviewsEcomService.UploadImages(streamPart);
        if (result.IsFailure)
        {
          // The caller then also shows its own error dialog, because the returned list is empty.
          this._infoMessageService.ShowSnackbar("Не удалось загрузить фотографии", SnackbarImage.Error, 0);
          return new List<int>();
        }
        UploadImagesResponseDto uploadImagesResponseDto = result.Value;
        List<int> intList;
        if (uploadImagesResponseDto == null)
        {
          intList = null;
        }
        else
        {
          IEnumerable<int> images = uploadImagesResponseDto.Data?.Images;
          intList = images != null ? images.ToList<int>() : null;
        }
        // A null reply, null Data or null Images all become an empty list.
        return intList ?? new List<int>();
      }
      finally
      {
        foreach (FileStream stream in list)
          stream.Dispose();
      }
    }
  }
}

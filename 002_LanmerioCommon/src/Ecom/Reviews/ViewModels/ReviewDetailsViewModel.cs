/*
 * Read-only screen model for one review taken from its navigation parameter. It exposes the
 * review's comments together with fixed headings.
 */
using System.Collections.Generic;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Reviews.Model;
using PropertyChanged;

namespace Lanmerio.Common.Ecom.Reviews.ViewModels
{
    public class ReviewDetailsViewModel : ScreenViewModel
    {
        public class Parameter
        {
            public Review Review { get; set; }
            
            public Parameter(Review review)
            {
                Review = review;
            }
        }
        
        public Review Review { get; private set; }
        
        public string Title => "Отзыв о товаре";
        
        public string CommentTitle => "Ответ";

        [DependsOn(nameof(Review))]
        public List<ReviewComment> Comments => Review.Comments;
        
        public ReviewDetailsViewModel(Parameter parameter)
        {
            Review = parameter.Review;
        }
    }
}

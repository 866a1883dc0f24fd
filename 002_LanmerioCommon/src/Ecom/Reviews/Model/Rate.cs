/*
 * App-side rating summary. ReviewMapper fills it from RateDto, with Rating rounded to one decimal.
 */
namespace Lanmerio.Common.Ecom.Reviews.Model
{
    public class Rate
    {
        public double Rating { get; set; }
        public int ReviewsCount { get; set; }
        public int Rate5 { get; set; }
        public int Rate4 { get; set; }
        public int Rate3 { get; set; }
        public int Rate2 { get; set; }
        public int Rate1 { get; set; }
    }
}

using System;
using System.Linq;
using System.Text.RegularExpressions;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Catalog
{
    /// <summary>Sorting a category's products, in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class ProductSortJobTests : IDisposable
    {
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TappingASortRowAndApplyingListsTheCheapestFirst()
        {
            _app.SignInPastTheTour();
            _app.Touch("tap catalog_tabbar_item", "tap icon 3",
                "tap category_title 1", "tap sort_button", "tap cb_order 2", "tap apply_button");
            // The category's own rows (the recommendations row above them nests its products deeper), once reloaded.
            var end = DateTime.UtcNow + StartedApp.Timeout;
            string[] rows;
            do
                rows = Regex.Matches(_app.Touch("screen"), "^ {24}title_text TextView \"(.*)\"", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
            while (rows.FirstOrDefault() != "Молоко 2,5% 0,9 л" && DateTime.UtcNow < end);
            Assert.Equal(new[] { "Молоко 2,5% 0,9 л", "Молоко 3,2% 1 л" }, rows);
        }
    }
}

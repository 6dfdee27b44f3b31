/*
 * Checks the options and codes of FormatGroupOption.
 */
using System.Linq;
using Client.Modules._ItemsCategories;
using Common.Model;
using Xunit;

namespace SolteRel.Tests
{
    public class ItemsCategoriesTests
    {
        [Fact]
        public void FormatGroupOption_OffersInheritNoneAndOneEntryPerGroup_AndReadsBackOnlyLongGroupCodes()
        {
            RestaurantFormatModel[] formats =
            {
                new RestaurantFormatModel { GroupId = 2, GroupName = "Pizza", Format = "Large" },
                new RestaurantFormatModel { GroupId = 2, GroupName = "Pizza", Format = "Small" },
                new RestaurantFormatModel { GroupId = 1, GroupName = "Drinks", Format = "Glass" },
                new RestaurantFormatModel { GroupId = null, GroupName = "Loose", Format = "Bag" },
            };

            // The codes come out as -1 for the inherit entry and 0 for none, then each distinct
            // group id in ascending order. Pizza's two formats give one entry, and the format with
            // no group gives none.
            FormatGroupOption[] options = FormatGroupOption.Options("Inherit", formats);

            Assert.Equal(new long[] { -1, 0, 1, 2 }, options.Select(o => o.Code));
            Assert.Equal("Inherit", options[0].Text);
            // ValueOf reads back only a long: 2L gives 2, while the int 2 gives null, as does the
            // code CodeOf makes for null.
            Assert.Null(FormatGroupOption.ValueOf(FormatGroupOption.CodeOf(null)));
            Assert.Equal(2L, FormatGroupOption.ValueOf(2L));
            Assert.Null(FormatGroupOption.ValueOf(2));
        }
    }
}

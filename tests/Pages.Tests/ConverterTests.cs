/*
 * Calls each converter's Convert with the fr-FR culture and an object target type, checking the
 * results for null, empty and zero inputs.
 */
using System.Globalization;
using LannoTix.Core.Converters;
using Xunit;

namespace Pages.Tests
{
    /// <summary>The converters the dictionaries declare, on their edge values (null, empty, zero).</summary>
    public class ConverterTests
    {
        private static object Convert(IValueConverter converter, object value, object parameter = null) =>
            converter.Convert(value, typeof(object), parameter, CultureInfo.GetCultureInfo("fr-FR"));

        [Fact]
        public void EmptyTextIsHiddenOrReplacedByTheMessage()
        {
            // Null and empty text both hide, and both get the message passed as parameter; other
            // text passes through.
            Assert.Equal(false, Convert(new EmptyStringToCollapseConverter(), null));
            Assert.Equal(false, Convert(new EmptyStringToCollapseConverter(), ""));
            Assert.Equal("Non fourni", Convert(new EmptyStringToMessageConverter(), "", "Non fourni"));
            Assert.Equal("Non fourni", Convert(new EmptyStringToMessageConverter(), null, "Non fourni"));
            Assert.Equal("Dupont", Convert(new EmptyStringToMessageConverter(), "Dupont", "Non fourni"));
        }

        [Fact]
        public void NullAndZeroCounts()
        {
            Assert.Equal(false, Convert(new NullToCollapseConverter(), null));
            Assert.Equal(true, Convert(new NullToVisibleConverter(), null));
            // A null is read as false, so its inverse is true.
            Assert.Equal(true, Convert(new InverseBoolConverter(), null));
            Assert.Equal(true, Convert(new IsZeroToBoolConverter(), 0));
            // Only an actual zero counts as zero; null gives false.
            Assert.Equal(false, Convert(new IsZeroToBoolConverter(), null));
            Assert.Equal(false, Convert(new PositiveToBoolConverter(), 0));
            Assert.Equal(false, Convert(new EnumToBoolConverter(), null, null));
            // A missing date falls back to the theme's cell foreground colour.
            Assert.Equal(LannoTix.Core.Views.Theme.CellForegroundColor, Convert(new PastDateToColorConverter(), null));
        }

        [Fact]
        public void NoSizeAndAnEmptyFile()
        {
            // A zero size still gets a unit, while null gives no text at all.
            Assert.Equal("0 o", Convert(new SizeToStringConverter(), 0L));
            Assert.Null(Convert(new SizeToStringConverter(), null));
        }
    }
}

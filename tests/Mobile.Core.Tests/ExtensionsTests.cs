/*
 * Pins the string and date extensions: phone normalisation and mobile detection, Monday-based
 * weeks, and age text.
 */
using Mobile.Core.Extensions;
using Xunit;

namespace Mobile.Core.Tests;

public class ExtensionsTests
{
    [Fact]
    public void PhoneNumbersAreNormalisedWithoutRewritingThePrefix()
    {
        // ToPhone drops spaces, dashes and dots but keeps a +33 or 0 prefix as written;
        // To9NumbersPhone also drops either prefix, leaving nine digits.
        Assert.Equal("+33612345678", "+33 6 12-34.56 78".ToPhone());
        Assert.Equal("0612345678", "06 12 34 56 78".ToPhone());
        // Le même numéro sous deux formes donne la même clé d'annuaire.
        Assert.Equal("612345678", "+33 6 12 34 56 78".To9NumbersPhone());
        Assert.Equal("612345678", "06.12.34.56.78".To9NumbersPhone());
        Assert.Equal("06 12 34 56 78", "0612345678".ToWhiteSpacePhone());
    }

    [Theory]
    [InlineData("06 12 34 56 78", true)]
    [InlineData("+33 7 12 34 56 78", true)]
    [InlineData("01 23 45 67 89", false)]
    [InlineData("06 12 34", false)]
    public void OnlyFrenchMobileNumbersCanReceiveSms(string phone, bool expected)
    {
        // 06 and +33 7 numbers pass; a 01 number or one with too few digits does not.
        Assert.Equal(expected, phone.IsMobilePhone());
    }

    [Fact]
    public void WeeksStartOnMonday()
    {
        var sunday = new DateTime(2024, 3, 10, 18, 30, 0);
        // A Sunday evening belongs to the week of the Monday six days earlier, returned at
        // midnight; the following Monday starts a new week.
        Assert.Equal(new DateTime(2024, 3, 4), sunday.StartOfWeek(DayOfWeek.Monday));
        Assert.True(new DateTime(2024, 3, 4).IsSameWeek(sunday));
        Assert.False(sunday.IsSameWeek(new DateTime(2024, 3, 11)));
    }

    [Fact]
    public void AgeCountsOnlyBirthdaysAlreadyReached()
    {
        var birth = new DateTime(1990, 5, 20);
        // The day before the birthday still gives 33; under a year the age is whole months, 5
        // here.
        Assert.Equal("33 ans", birth.GetAgeString(new DateTime(2024, 5, 19)));
        Assert.Equal("34 ans", birth.GetAgeString(new DateTime(2024, 5, 20)));
        Assert.Equal("5 mois", new DateTime(2024, 1, 15).GetAgeString(new DateTime(2024, 6, 20)));
    }
}

/*
 * Checks that icon controls declared in IconsView get the glyph and font family of their icon and
 * style. It also checks that enum values written as numbers in views still name the intended icons
 * and colours.
 */
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using Xunit;

namespace Mobile.Core.Tests.Views
{
    public class AwesomeIconTests
    {
        [Fact]
        public void IconControlShowsTheGlyphOfItsIconInTheFontOfItsStyle()
        {
            var view = new IconsView();

            // The text is the glyph string from the icon table, and the font family follows the
            // control's style.
            Assert.Equal("\uf015", view.HouseLabel.Text);
            Assert.Equal("fa-solid", view.HouseLabel.FontFamily);
            Assert.Equal("\uf095", view.PhoneButton.Text);
            Assert.Equal("fa-light", view.PhoneButton.FontFamily);
        }

        [Fact]
        public void IconNumbersWrittenByViewsShowTheIconsTheyMean()
        {
            var view = new IconsView();

            // CalendarView : mois précédent ; NewDocumentView : « Envoyer », style 3.
            Assert.Equal("\uf053", view.PreviousButton.Text);
            Assert.Equal("fa-regular", view.PreviousButton.FontFamily);
            Assert.Equal("\uf1d8", view.SendLabel.Text);
            Assert.Equal("fa-light", view.SendLabel.FontFamily);
            // Modèles de rendez-vous (casts) : trombone, domicile, bloqué.
            Assert.Equal(AwesomeV6.Icons[AwesomeCharV6.Paperclip], AwesomeV6.Icons[(AwesomeCharV6)34]);
            Assert.Equal(AwesomeV6.Icons[AwesomeCharV6.House], AwesomeV6.Icons[(AwesomeCharV6)2896]);
            Assert.Equal(AwesomeV6.Icons[AwesomeCharV6.Ban], AwesomeV6.Icons[(AwesomeCharV6)933]);
        }

        [Fact]
        public void ColourNumbersWrittenByViewsAreTheShadesTheyMean()
        {
            // Same check for the MaterialColorEnum numbers used by views.
            Assert.Equal(MaterialColorEnum.Blue700, (MaterialColorEnum)77);
            Assert.Equal(MaterialColorEnum.Green200, (MaterialColorEnum)128);
            Assert.Equal(MaterialColorEnum.Green500, (MaterialColorEnum)131);
            Assert.Equal(MaterialColorEnum.Grey100, (MaterialColorEnum)235);
            Assert.Equal(MaterialColorEnum.Grey500, (MaterialColorEnum)239);
        }

        [Fact]
        public void EveryStyleNameHasAFont()
        {
            var label = new AwesomeLabelV6();

            foreach (var style in Enum.GetValues<AwesomeStyleV6>())
            {
                // Setting a different style first makes the next assignment a real change, so
                // FontFamily is recomputed for every style, including whichever one the control
                // starts with.
                label.AwesomeStyle = style == AwesomeStyleV6.Regular ? AwesomeStyleV6.Solid : AwesomeStyleV6.Regular;
                label.AwesomeStyle = style;
                Assert.StartsWith("fa-", label.FontFamily);
            }
        }
    }
}

/*
 * Checks that images, the error table and the icon font are read from files embedded in the
 * assembly. Each image name goes through LocalImageSource.FromFile, is opened as a stream and
 * decoded with SkiaSharp, so a missing or unreadable picture fails its own case.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Agenda;
using Microsoft.Maui.Controls;
using SkiaSharp;
using Xunit;

namespace Pages.Tests
{
    /// <summary>The files LannoTix.Core loads from its own assembly.</summary>
    public class ResourceFileTests
    {
        /// <summary>Every name the pages give LocalImageSource (accueil, connexion, menu, présentation, optimisation).</summary>
        [Theory]
        [InlineData("landing.jpg")]
        [InlineData("landing-blurred.jpg")]
        [InlineData("logo.png")]
        [InlineData("MonRdvKine.png")]
        [InlineData("MonRdvKine-SMS.png")]
        [InlineData("squares.png")]
        [InlineData("Document_Slider_1.jpg")]
        [InlineData("Document_Slider_2.jpg")]
        [InlineData("Optimization Samsung 5.1.jpg")]
        [InlineData("Optimization Samsung 5.2.jpg")]
        [InlineData("Optimization Samsung 5.3.jpg")]
        public async Task ImageOfAPageIsAnEmbeddedPicture(string name)
        {
            // The cast fails if FromFile returns any other kind of image source.
            var source = (StreamImageSource)LocalImageSource.FromFile(name);

            await using var stream = await source.Stream(CancellationToken.None);

            Assert.NotNull(stream);
            using var bitmap = SKBitmap.Decode(stream);
            // SKBitmap.Decode returns null for data it cannot decode, so the Width read then
            // throws and fails the case.
            Assert.True(bitmap.Width > 0 && bitmap.Height > 0);
        }

        [Fact]
        public void UnknownSesamVitaleCodeIsLookedUpInTheEmbeddedErrorTable()
        {
            // 0x1234 n'est dans aucune plage décodée : le code est cherché dans Resources/Raw/Errors.csv.
            var error = FSVErrorHelper.GetError(0x1234);

            // 0x1234 is 4660 in decimal, and the diagnostic carries the code in that form.
            Assert.Equal("Erreur inconnue 4660", error.Diagnostic);
            Assert.Equal("Contactez le support", error.Solution);
        }

        [Fact]
        public void AgendaDrawsIconsWithTheEmbeddedFontAwesomeFace()
        {
            var paints = new AgendaPaints(2);

            // A null Typeface would mean the embedded font face was not loaded.
            Assert.NotNull(paints.AwesomeText.Typeface);
            // f133 : calendrier (face regular).
            Assert.True(paints.AwesomeText.Typeface.ContainsGlyph(0xf133));
        }
    }
}

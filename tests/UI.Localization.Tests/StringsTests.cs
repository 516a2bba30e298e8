using System.Globalization;
using UI.Localization;
using Xunit;

namespace UI.Localization.Tests
{
	public class StringsTests
	{
		[Fact]
		public void PropertyLooksUpItsKeyForEachCulture()
		{
			Strings.Culture = new CultureInfo("en-US");
			Assert.Equal("{0} items.", Strings.__0__items_);
			// A culture with no resources of its own falls back to the neutral text.
			Strings.Culture = new CultureInfo("fr-FR");
			Assert.Equal("{0} items.", Strings.__0__items_);
			Strings.Culture = null;
		}

		[Fact]
		public void TranslateTakesAKeyOrAValue()
		{
			Assert.Equal("{0} items.", "__0__items_".Translate());
			Assert.Equal("{0} items.", "{0} items.".Translate(CultureInfo.InvariantCulture));
			Assert.Equal(string.Empty, "  ".Translate());
		}
	}
}

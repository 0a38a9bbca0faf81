/*
 * Checks Localization's date handling against the userlocale value held in WebContext, which each
 * test starts afresh before it constructs Localization.
 */
using System;
using System.Globalization;
using Xunit;

public class LocalizationTests
{
    [Fact]
    public void DateTypedInTheUsersLocaleIsStoredInInvariantForm()
    {
        WebContext.Start()["userlocale"] = "de-DE";
        Localization l = new Localization();

        Assert.Equal("dd.MM.yyyy", l.getDateFormat());
        // The invariant form is MM/dd/yyyy HH:mm:ss, so 31.12.2023 becomes 12/31/2023 00:00:00;
        // text that does not parse as a date gives an empty string.
        Assert.Equal("12/31/2023 00:00:00", l.getInvariantDate("31.12.2023"));
        Assert.Equal("", l.getInvariantDate("2023-31-12x"));
    }

    [Fact]
    public void WithoutAUserLocaleDatesAreReadInvariant()
    {
        WebContext.Start();
        Localization l = new Localization();

        Assert.Equal("MM/dd/yyyy", l.getDateFormat());
        // Without a locale, 03/04/2023 is read month first, as March 4.
        Assert.Equal("03/04/2023 00:00:00", l.getInvariantDate("03/04/2023"));
    }

    [Fact]
    public void DateTimeStoredForATimeZoneShowsAgainAsTyped()
    {
        WebContext.Start()["userlocale"] = "de-DE";
        Localization l = new Localization();
        DateTime typed = new DateTime(2023, 12, 31, 10, 0, 0);

        // true turns typed time into stored time and false turns it back; the expected stored
        // value is 10:00 less 5 hours 30 minutes, 04:30, put through ToUniversalTime, and the
        // shown value uses the 12-hour form with AM/PM.
        string stored = l.getDateTime4TimeZone("31.12.2023 10:00", "+5.30", true, false);
        string shown = l.getDateTime4TimeZone(stored, "+5.30", false, false);

        Assert.Equal(typed.AddHours(-5).AddMinutes(-30).ToUniversalTime(), DateTime.Parse(stored, CultureInfo.InvariantCulture));
        Assert.Equal(typed.ToString("dd.MM.yyyy hh:mm tt"), shown);

        // an offset written without its sign is ahead of UTC
        Assert.Equal(stored, l.getDateTime4TimeZone("31.12.2023 10:00", "5.30", true, false));
        Assert.Equal(shown, l.getDateTime4TimeZone(stored, "5.30", false, false));
    }
}

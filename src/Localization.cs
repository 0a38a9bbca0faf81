/*
 * Formats and converts dates, times and money amounts using a locale name kept in the ASP.NET
 * session under "userlocale". When no locale is set, it falls back to the invariant culture. Every
 * helper reads that session entry on each call, so all of them need a current request with session
 * state. The parsing helpers turn user-culture text into invariant strings, and the two
 * getDateTime4TimeZone overloads shift a time by an offset string such as "+5.30", either toward
 * storage or toward display. The currency helpers use the same culture for number separators and
 * for the ISO currency code.
 */
using System;
using System.Globalization;

public class Localization
{
    public Localization()
    {
    }

    private string getDefaultDateFormat()
    {
        string strFormat = "";
        CultureInfo info = new CultureInfo("");
        strFormat = info.DateTimeFormat.ShortDatePattern;
        info = null;
        return strFormat;
    }
    private string getDefaultDateTimeFormat()
    {
        string strFormat = "";
        CultureInfo info = new CultureInfo("");
        // The parts are joined with one space, so the invariant culture gives "MM/dd/yyyy HH:mm".
        strFormat = info.DateTimeFormat.ShortDatePattern + " " + info.DateTimeFormat.ShortTimePattern;
        info = null;
        return strFormat;
    }

    public string getDateFormat()
    {
        // A missing locale falls back to the invariant pattern. An unknown locale name makes the
        // CultureInfo constructor throw, and nothing here catches it.
        if (System.Web.HttpContext.Current.Session["userlocale"] == null) return getDefaultDateFormat();
        string strFormat = "";
        CultureInfo info = new CultureInfo(System.Web.HttpContext.Current.Session["userlocale"].ToString());
        strFormat = info.DateTimeFormat.ShortDatePattern;
        info = null;
        return strFormat;
    }
    public string getDateTimeFormat()
    {
        if (System.Web.HttpContext.Current.Session["userlocale"] == null) return getDefaultDateTimeFormat();
        string strFormat = "";
        CultureInfo info = new CultureInfo(System.Web.HttpContext.Current.Session["userlocale"].ToString());
        strFormat = info.DateTimeFormat.ShortDatePattern +" "+info.DateTimeFormat.ShortTimePattern;
        info = null;
        return strFormat;
    }
    public CultureInfo getUserCulture()
    {
        // new CultureInfo("") is the invariant culture, matching the defaults above.
        if (System.Web.HttpContext.Current.Session["userlocale"] == null) return new CultureInfo("");
        CultureInfo info = new CultureInfo(System.Web.HttpContext.Current.Session["userlocale"].ToString());
       
        return info;
    }
    public string getInvariantDate(string input)
    {
        // Blank or whitespace-only input is returned as given, not as an empty string.
        if (input.Trim().Length < 1) return input;
       
        try
        {
            DateTime dtTemp;

            dtTemp = DateTime.Parse(input, getUserCulture());


            // The invariant output always carries a time part, even when the input held only a
            // date.
            return dtTemp.ToString(CultureInfo.InvariantCulture);
           
        }
        catch (Exception ex)
        {
            // A parse failure gives an empty string, unlike blank input, which is echoed back.
            return "";
        }
       
    }
    public string getInvariantDateTime(string input)
    {
        if (input.Trim().Length < 1) return input;
        DateTime dtTemp;
        string output = "";
        try
        {

            dtTemp = DateTime.Parse(input, getUserCulture());
           
            // The parsed value has no time-zone kind, so ToUniversalTime treats it as the server's
            // local time, and the result depends on the server's zone.
            output = dtTemp.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
           
        }
        catch (Exception ex)
        {
            output = "";
        }
        return output;

    }
    /// <summary>
    /// The offset is read as an optional sign, whole hours, then an optional '.' and minutes.
    /// Storing parses in the user culture, applies the negated offset and converts to UTC. Display
    /// parses invariant text and applies the offset.
    /// </summary>
    public string getDateTime4TimeZone(string input, string timeZoneOffest, bool isForStoring, bool isSystem)
    {
       
        string retVal = "";
        // Display uses the user's short date pattern plus a 12-hour clock, for example "MM/dd/yyyy
        // hh:mm tt".
        string strFormat = getDateFormat()+ " hh:mm tt";
        DateTime dt = new DateTime();

        try
        {

            string hour = "";
            string minute = "";

            if (input == "")
                return input;

            if (timeZoneOffest != "")
            {
                if (isForStoring)
                {
                    // When storing, the offset's sign is flipped so the shift moves the user's
                    // local time back toward the stored form. For example, "+5.30" becomes
                    // "-5.30". A bare "0" is left unsigned; any other unsigned value is ahead of UTC
                    // and gets a leading "-".
                    if (timeZoneOffest.StartsWith("-"))
                        timeZoneOffest = "+" + timeZoneOffest.Substring(1);
                    else if (timeZoneOffest.StartsWith("+"))
                        timeZoneOffest = "-" + timeZoneOffest.Substring(1);
                    else if (timeZoneOffest.Trim() != "0")
                        timeZoneOffest = "-" + timeZoneOffest;
                }
                // After this step the first character is always the sign, which the substring
                // calls below skip.
                if (!timeZoneOffest.StartsWith("-") && !timeZoneOffest.StartsWith("+"))
                    timeZoneOffest = "+" + timeZoneOffest;
                if (timeZoneOffest.IndexOf('.') != -1)
                {
                    hour = timeZoneOffest.Substring(1, timeZoneOffest.IndexOf('.') - 1);
                    // The part after '.' is minutes, not a fraction of an hour. "+5.30" gives hour
                    // "5" and minute "30", while "+5.5" gives 5 hours 5 minutes.
                    minute = timeZoneOffest.Substring(timeZoneOffest.IndexOf('.') + 1, timeZoneOffest.Length - timeZoneOffest.IndexOf('.') - 1);
                }
                else
                {
                    hour = timeZoneOffest.Substring(1, timeZoneOffest.Length - 1);
                }
                // The sign is put back on both parts, so "-5.30" becomes -5 hours and -30 minutes.
                if (timeZoneOffest.StartsWith("-"))
                {
                    hour = "-" + hour;
                    if (minute != "")
                        minute = "-" + minute;
                }
            }

            // An empty offset means a shift of zero hours.
            if (hour == "")
                hour = "0";

            if (isForStoring)
                dt = DateTime.Parse(input, getUserCulture());
            else
                dt = DateTime.Parse(input, CultureInfo.InvariantCulture);

            dt = dt.AddHours(Convert.ToDouble(hour));

            if (minute != "")
                dt = dt.AddMinutes(Convert.ToDouble(minute));
            // The shifted value still has no kind. ToUniversalTime treats it as server local time
            // and ToLocalTime treats it as UTC, so both add the server's own offset. isSystem
            // skips that second shift for display.
            if (isForStoring)
                retVal = dt.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
            else
                retVal = isSystem ? dt.ToString(strFormat) : dt.ToLocalTime().ToString(strFormat);

        }
        catch (Exception e)
        {
            // On any failure the error is logged and the original input is returned unchanged.
            LogWriter.WriteLog("getInvariantDateTime : Error : " + e.Message);
            retVal = input;
        }
        return retVal;


    }
    /// <summary>
    /// With isDate true, the offset and the UTC conversion are both skipped. Display then uses
    /// dt.ToString(), which follows the thread culture's default format instead of strFormat.
    /// </summary>
    public string getDateTime4TimeZone(string input, string timeZoneOffest, bool isForStoring, bool isSystem, bool isDate)
    {

        string retVal = "";
        string strFormat = getDateFormat() + " hh:mm tt";
        DateTime dt = new DateTime();

        try
        {

            string hour = "";
            string minute = "";

            if (input == "")
                return input;

            if (timeZoneOffest != "")
            {
                if (isForStoring)
                {
                    if (timeZoneOffest.StartsWith("-"))
                        timeZoneOffest = "+" + timeZoneOffest.Substring(1);
                    else if (timeZoneOffest.StartsWith("+"))
                        timeZoneOffest = "-" + timeZoneOffest.Substring(1);
                    else if (timeZoneOffest.Trim() != "0")
                        timeZoneOffest = "-" + timeZoneOffest;
                }
                if (!timeZoneOffest.StartsWith("-") && !timeZoneOffest.StartsWith("+"))
                    timeZoneOffest = "+" + timeZoneOffest;
                if (timeZoneOffest.IndexOf('.') != -1)
                {
                    hour = timeZoneOffest.Substring(1, timeZoneOffest.IndexOf('.') - 1);
                    minute = timeZoneOffest.Substring(timeZoneOffest.IndexOf('.') + 1, timeZoneOffest.Length - timeZoneOffest.IndexOf('.') - 1);
                }
                else
                {
                    hour = timeZoneOffest.Substring(1, timeZoneOffest.Length - 1);
                }
                if (timeZoneOffest.StartsWith("-"))
                {
                    hour = "-" + hour;
                    if (minute != "")
                        minute = "-" + minute;
                }
            }

            if (hour == "")
                hour = "0";

            if (isForStoring)
                dt = DateTime.Parse(input, getUserCulture());
            else
                dt = DateTime.Parse(input, CultureInfo.InvariantCulture);

            if (!isDate)
            {
                dt = dt.AddHours(Convert.ToDouble(hour));

                if (minute != "")
                    dt = dt.AddMinutes(Convert.ToDouble(minute));
            }
            if (isForStoring)
                retVal = (isDate ? dt : dt.ToUniversalTime()).ToString(CultureInfo.InvariantCulture);
            else if (!isDate)
                retVal = isSystem ? dt.ToString(strFormat) : dt.ToLocalTime().ToString(strFormat);
            else
                retVal = dt.ToString();

        }
        catch (Exception e)
        {
            LogWriter.WriteLog("getInvariantDateTime : Error : " + e.Message);
            retVal = input;
        }
        return retVal;


    }
    public string getUserCurrency(double value)
    {
        string retVal;
        try
        {
            CultureInfo info = getUserCulture();
            // "#,#.00" applies the culture's grouping and decimal separators, so 1234.5 gives
            // "1,234.50" invariant or "1.234,50" in de-DE. Because # digits are optional, zero
            // gives ".00".
            retVal = String.Format(info, "{0:#,#.00}", value);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("getUserCurrency : Error : " + e.Message);
            // The fallback drops grouping and uses the thread culture.
            retVal = value.ToString("#0.00");
        }
        return retVal;
    }
    public string getUserCurrencyCode()
    {

        try
        {
            CultureInfo info = getUserCulture();
            // A culture with no region, such as the invariant one or a language-only one, makes
            // RegionInfo throw, so the result is an empty string.
            RegionInfo ri = new RegionInfo(new CultureInfo(info.Name).LCID);
            return ri.ISOCurrencySymbol.ToString();
        }
        catch(Exception e)
        {
            LogWriter.WriteLog("getUserCurrencyCode : Error : " + e.Message);
            return "";
        }
    }
}

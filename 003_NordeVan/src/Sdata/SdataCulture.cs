/*
 * Holds two cultures: a fixed en-US server culture for dates in the yyyy-MM-dd wire form, and a
 * local display culture that starts as en-US and is replaced by SetFormatLocalCulture or
 * SetThreadCulture. ParseFilterDate and BuildFilterDate convert filter dates between the
 * @yyyy-MM-dd@ server form and the local short pattern, and GetLocalFormat picks that pattern by
 * field type. The static instance field is not assigned here.
 */
using System;
using System.Globalization;
using System.Threading;

namespace NordeVan.Sdata
{
    public class SdataCulture
    {
        public static SdataCulture instance;
        public const string SERVER_DATE_FORMAT = "yyyy-MM-dd";
        public const string SERVER_LOCALE_CODE = "en-US";

        private CultureInfo serverCulture;
        private CultureInfo formatLocalCulture;

        public SdataCulture()
        {
            serverCulture = CultureInfo.CreateSpecificCulture(SERVER_LOCALE_CODE);
            // The display culture starts as en-US, so dates show in US short form until a locale
            // is set.
            formatLocalCulture = CultureInfo.CreateSpecificCulture(SERVER_LOCALE_CODE);
            // Only UI culture depends on installed Office language
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
            // Creating an instance also sets the current thread's culture to the installed UI
            // culture, not only its UI culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InstalledUICulture;
        }

        /// <summary>
        /// Current server Culture: en-US
        /// </summary>
        public CultureInfo ServerCulture
        {
            get { return serverCulture; }
        }

        /// <summary>
        /// Used by server localized message
        /// </summary>
        public void SetThreadCulture(string localeCode)
        {
            // Any exception from the culture calls is swallowed by the empty catch, so the steps
            // before the failing one stay applied.
            try
            {
                SetFormatLocalCulture(localeCode);
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(localeCode);
                // This sets the default culture for threads created later; the current thread's
                // CurrentCulture is not changed here, only its UI culture.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture(localeCode);
            }
            catch { }
        }

        public CultureInfo SetFormatLocalCulture(string localeCode)
        {
            formatLocalCulture = CultureInfo.CreateSpecificCulture(localeCode);
            return formatLocalCulture;
        }

        public CultureInfo FormatLocalCulture
        {
            get { return formatLocalCulture; }
        }

        public string GetLocalFormat(string fieldType)
        {
            switch (fieldType)
            {
                case SdataFieldType.DATE: return formatLocalCulture.DateTimeFormat.ShortDatePattern;
                case SdataFieldType.DATETIME: return formatLocalCulture.DateTimeFormat.ShortDatePattern; // Undefined
                case SdataFieldType.TIME: return formatLocalCulture.DateTimeFormat.ShortTimePattern;
                // An empty format makes DateTime.ToString in ParseFilterDate use the general
                // pattern of the local culture, which shows both date and time.
                default: return "";
            }
        }

        public string ParseFilterDate(string value, string fieldType)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Example with the en-US default and a DATE field: "@2017-09-23@" becomes
            // "2017-09-23", then "9/23/2017".
            value = value.Trim('@');
            if (string.IsNullOrEmpty(value))
                return value;
            // Text not exactly in yyyy-MM-dd form throws, and the catch returns it with only the @
            // signs removed.
            try
            {
                value = DateTime.ParseExact(value, SdataCulture.SERVER_DATE_FORMAT, serverCulture).ToString(GetLocalFormat(fieldType), formatLocalCulture);
            }
            catch
            { }
            return value;
        }

        public string BuildFilterDate(string value)
        {
            // Parsing uses the local display culture, as ParseFilterDate shows it; text that cannot
            // be parsed is still wrapped in @ as it is.
            if (DateTime.TryParse(value, formatLocalCulture, DateTimeStyles.None, out DateTime dateValue))
                value = dateValue.ToString(SdataCulture.SERVER_DATE_FORMAT, serverCulture);
            // Example with the en-US default: "9/23/2017" becomes "@2017-09-23@", so it reverses
            // ParseFilterDate.
            return "@" + value + "@";
        }
    }
}

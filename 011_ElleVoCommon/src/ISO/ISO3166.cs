/*
 * Builds a fixed table of countries and territories as Country objects and exposes it as the model
 * list of an ISO<Country> subclass. The static iterator AllCountries yields one freshly
 * constructed Country per entry each time it is enumerated. The static constructor wraps a single
 * copy of that sequence in a Lazy list, and each instance constructor hands that one cached list
 * to Models. The data is therefore built at most once per process, on the first construction of an
 * instance, while direct callers of AllCountries get new objects on every pass. Number and Name
 * are the same fixed values for every instance.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Common.ISO
{
    /// <summary>
    /// Subclass of the generic base ISO&lt;Country&gt;. It adds only the overridden identity
    /// properties, the shared cached list and the static data source, so any behaviour that works
    /// on Models is the base's.
    /// </summary>
    public class ISO3166 : ISO<Country>
    {
        /// <summary>
        /// Get-only auto-property with an initializer, so every instance reports 3166 and nothing
        /// can reassign it after construction.
        /// </summary>
        public override int Number { get; } = 3166;
        /// <summary>
        /// Also fixed for every instance. The text repeats the value of Number after a prefix and a
        /// space, so the two have to be changed together to stay consistent.
        /// </summary>
        public override string Name { get; } = "ISO 3166";

        /// <summary>
        /// Holds the one list shared by all instances. Because the field is static and readonly,
        /// the static constructor assigns the Lazy wrapper once and it is never replaced; only its
        /// Value is built later, on first access.
        /// </summary>
        private static readonly Lazy<List<Country>> lazyCountries;

        /// <summary>
        /// Runs once, before the first use of the type. It only creates the Lazy wrapper and does
        /// not enumerate AllCountries, so touching the type costs one small allocation until an
        /// instance is actually constructed.
        /// </summary>
        static ISO3166()
        {
            // The parameterless-mode Lazy constructor used here is thread-safe
            // (ExecutionAndPublication). If several instances are constructed at once on different
            // threads, the factory still runs only once and all of them receive the same list. If
            // the factory throws, for example from inside a Country constructor, Lazy caches that
            // exception and rethrows it on every later access. In that case every later
            // construction of ISO3166 fails the same way for the life of the process.
            lazyCountries = new Lazy<List<Country>>(() =>
            {
                // Copies the iterator's output into a concrete List. This forces one full
                // enumeration and one Country allocation per entry. The list keeps the exact order
                // in which the entries are written below. Nothing here sorts or deduplicates it,
                // so an entry written twice would appear twice in the list.
                return new List<Country>(AllCountries);
            });
        }

        /// <summary>
        /// Iterator property: no entry exists until a caller enumerates it, and every enumeration
        /// reruns the body from the top, creating new Country objects each time. Objects obtained
        /// here are therefore separate objects from the ones held in the cached list, even when
        /// they carry identical values.
        /// </summary>
        public static IEnumerable<Country> AllCountries
        {
            // Entries are yielded in source order. That is by name for most rows, but it is
            // neither strictly alphabetical nor ordered by any code, so callers that need an order
            // must sort explicitly.
            get
            {
                // Each entry passes eleven positional arguments. In this row they are, in order: a
                // name; a two-letter code "AF"; a three-letter code "AFG"; the int 4; a string
                // that joins the text "ISO 3166-2:" with the two-letter code; two region names
                // that are identical here; a third region text that is empty here; and three digit
                // strings "142", "034" and "". Because the fourth argument is an int, 4 carries no
                // leading zeros, while the digit strings keep theirs as text.
                yield return new Country("Afghanistan", "AF", "AFG", 4, "ISO 3166-2:AF", "Asia", "Asia", "", "142", "034", "");
                // Names may contain non-ASCII letters such as Å. The file's encoding must be kept
                // intact when it is edited, and any comparison or sort on names depends on the
                // culture rules used.
                yield return new Country("Åland Islands", "AX", "ALA", 248, "ISO 3166-2:AX", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Albania", "AL", "ALB", 8, "ISO 3166-2:AL", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Algeria", "DZ", "DZA", 12, "ISO 3166-2:DZ", "Africa", "Africa", "", "002", "015", "");
                // This is the first row where the third region text is filled in. In such rows the
                // last argument also holds a digit string ("017"), while rows with an empty third
                // text, like the ones above, pass "" in the last position. Keep these two
                // positions in step when adding entries.
                yield return new Country("Angola", "AO", "AGO", 24, "ISO 3166-2:AO", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                // Here the rows run Anguilla, Andorra, American Samoa, so name order is not
                // guaranteed. A binary search or merge by name over this sequence needs an
                // explicit sort first.
                yield return new Country("Anguilla", "AI", "AIA", 660, "ISO 3166-2:AI", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Andorra", "AD", "AND", 20, "ISO 3166-2:AD", "Europe", "Europe", "", "150", "039", "");
                // The region columns are typed per row and not inferred from neighbours. This
                // Oceania row sits between two Europe and Americas rows because placement follows
                // the written order, not grouping by region.
                yield return new Country("American Samoa", "AS", "ASM", 16, "ISO 3166-2:AS", "Oceania", "Oceania", "", "009", "061", "");
                // Every text argument after the fifth is empty for this entry. Code that reads
                // region fields must handle "" rather than expect a value for every country; these
                // are empty strings, not null.
                yield return new Country("Antarctica", "AQ", "ATA", 10, "ISO 3166-2:AQ", "", "", "", "", "", "");
                yield return new Country("Antigua and Barbuda", "AG", "ATG", 28, "ISO 3166-2:AG", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Argentina", "AR", "ARG", 32, "ISO 3166-2:AR", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Armenia", "AM", "ARM", 51, "ISO 3166-2:AM", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Aruba", "AW", "ABW", 533, "ISO 3166-2:AW", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Australia", "AU", "AUS", 36, "ISO 3166-2:AU", "Oceania", "Oceania", "", "009", "053", "");
                yield return new Country("Austria", "AT", "AUT", 40, "ISO 3166-2:AT", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("Azerbaijan", "AZ", "AZE", 31, "ISO 3166-2:AZ", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Bahamas", "BS", "BHS", 44, "ISO 3166-2:BS", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Bahrain", "BH", "BHR", 48, "ISO 3166-2:BH", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Bangladesh", "BD", "BGD", 50, "ISO 3166-2:BD", "Asia", "Asia", "", "142", "034", "");
                yield return new Country("Barbados", "BB", "BRB", 52, "ISO 3166-2:BB", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Belarus", "BY", "BLR", 112, "ISO 3166-2:BY", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Belgium", "BE", "BEL", 56, "ISO 3166-2:BE", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("Belize", "BZ", "BLZ", 84, "ISO 3166-2:BZ", "Americas", "Americas", "Central America", "019", "419", "013");
                yield return new Country("Benin", "BJ", "BEN", 204, "ISO 3166-2:BJ", "Africa", "Africa", "Western Africa", "002", "202", "011");
                // The middle digit string here is "021", not the "419" seen in nearby Americas
                // rows. Rows sharing one region name can differ in these strings, so the strings
                // cannot be rebuilt from the region names alone.
                yield return new Country("Bermuda", "BM", "BMU", 60, "ISO 3166-2:BM", "Americas", "Americas", "", "019", "021", "");
                yield return new Country("Bhutan", "BT", "BTN", 64, "ISO 3166-2:BT", "Asia", "Asia", "", "142", "034", "");
                // Names can contain parentheses, and the next row contains a comma. Splitting,
                // parsing or matching names on punctuation would break them; the two- and
                // three-letter codes are plain letters with no such characters.
                yield return new Country("Bolivia (Plurinational State of)", "BO", "BOL", 68, "ISO 3166-2:BO", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Bonaire, Sint Eustatius and Saba", "BQ", "BES", 535, "ISO 3166-2:BQ", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Bosnia and Herzegovina", "BA", "BIH", 70, "ISO 3166-2:BA", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Botswana", "BW", "BWA", 72, "ISO 3166-2:BW", "Africa", "Africa", "Southern Africa", "002", "202", "018");
                yield return new Country("Bouvet Island", "BV", "BVT", 74, "ISO 3166-2:BV", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Brazil", "BR", "BRA", 76, "ISO 3166-2:BR", "Americas", "Americas", "South America", "019", "419", "005");
                // Codes need not match the initials of the name, as with "IO" here. Codes
                // therefore cannot be derived from names and must be entered exactly as written
                // for each row.
                yield return new Country("British Indian Ocean Territory", "IO", "IOT", 86, "ISO 3166-2:IO", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Brunei Darussalam", "BN", "BRN", 96, "ISO 3166-2:BN", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Bulgaria", "BG", "BGR", 100, "ISO 3166-2:BG", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Burkina Faso", "BF", "BFA", 854, "ISO 3166-2:BF", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Burundi", "BI", "BDI", 108, "ISO 3166-2:BI", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Cabo Verde", "CV", "CPV", 132, "ISO 3166-2:CV", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Cambodia", "KH", "KHM", 116, "ISO 3166-2:KH", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Cameroon", "CM", "CMR", 120, "ISO 3166-2:CM", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Canada", "CA", "CAN", 124, "ISO 3166-2:CA", "Americas", "Americas", "", "019", "021", "");
                yield return new Country("Cayman Islands", "KY", "CYM", 136, "ISO 3166-2:KY", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Central African Republic", "CF", "CAF", 140, "ISO 3166-2:CF", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Chad", "TD", "TCD", 148, "ISO 3166-2:TD", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Chile", "CL", "CHL", 152, "ISO 3166-2:CL", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("China", "CN", "CHN", 156, "ISO 3166-2:CN", "Asia", "Asia", "", "142", "030", "");
                yield return new Country("Christmas Island", "CX", "CXR", 162, "ISO 3166-2:CX", "Oceania", "Oceania", "", "009", "053", "");
                yield return new Country("Cocos (Keeling) Islands", "CC", "CCK", 166, "ISO 3166-2:CC", "Oceania", "Oceania", "", "009", "053", "");
                yield return new Country("Colombia", "CO", "COL", 170, "ISO 3166-2:CO", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Comoros", "KM", "COM", 174, "ISO 3166-2:KM", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Congo", "CG", "COG", 178, "ISO 3166-2:CG", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Congo, Democratic Republic of the", "CD", "COD", 180, "ISO 3166-2:CD", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Cook Islands", "CK", "COK", 184, "ISO 3166-2:CK", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("Costa Rica", "CR", "CRI", 188, "ISO 3166-2:CR", "Americas", "Americas", "Central America", "019", "419", "013");
                // This name has both a non-ASCII letter and an apostrophe. Any code that places
                // names inside quoted text must escape them.
                yield return new Country("Côte d'Ivoire", "CI", "CIV", 384, "ISO 3166-2:CI", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Croatia", "HR", "HRV", 191, "ISO 3166-2:HR", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Cuba", "CU", "CUB", 192, "ISO 3166-2:CU", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Curaçao", "CW", "CUW", 531, "ISO 3166-2:CW", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Cyprus", "CY", "CYP", 196, "ISO 3166-2:CY", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Czechia", "CZ", "CZE", 203, "ISO 3166-2:CZ", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Denmark", "DK", "DNK", 208, "ISO 3166-2:DK", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Djibouti", "DJ", "DJI", 262, "ISO 3166-2:DJ", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Dominica", "DM", "DMA", 212, "ISO 3166-2:DM", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Dominican Republic", "DO", "DOM", 214, "ISO 3166-2:DO", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Ecuador", "EC", "ECU", 218, "ISO 3166-2:EC", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Egypt", "EG", "EGY", 818, "ISO 3166-2:EG", "Africa", "Africa", "", "002", "015", "");
                yield return new Country("El Salvador", "SV", "SLV", 222, "ISO 3166-2:SV", "Americas", "Americas", "Central America", "019", "419", "013");
                yield return new Country("Equatorial Guinea", "GQ", "GNQ", 226, "ISO 3166-2:GQ", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Eritrea", "ER", "ERI", 232, "ISO 3166-2:ER", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Estonia", "EE", "EST", 233, "ISO 3166-2:EE", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Eswatini", "SZ", "SWZ", 748, "ISO 3166-2:SZ", "Africa", "Africa", "Southern Africa", "002", "202", "018");
                yield return new Country("Ethiopia", "ET", "ETH", 231, "ISO 3166-2:ET", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Falkland Islands (Malvinas)", "FK", "FLK", 238, "ISO 3166-2:FK", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Faroe Islands", "FO", "FRO", 234, "ISO 3166-2:FO", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Fiji", "FJ", "FJI", 242, "ISO 3166-2:FJ", "Oceania", "Oceania", "", "009", "054", "");
                yield return new Country("Finland", "FI", "FIN", 246, "ISO 3166-2:FI", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("France", "FR", "FRA", 250, "ISO 3166-2:FR", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("French Guiana", "GF", "GUF", 254, "ISO 3166-2:GF", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("French Polynesia", "PF", "PYF", 258, "ISO 3166-2:PF", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("French Southern Territories", "TF", "ATF", 260, "ISO 3166-2:TF", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Gabon", "GA", "GAB", 266, "ISO 3166-2:GA", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Gambia", "GM", "GMB", 270, "ISO 3166-2:GM", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Georgia", "GE", "GEO", 268, "ISO 3166-2:GE", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Germany", "DE", "DEU", 276, "ISO 3166-2:DE", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("Ghana", "GH", "GHA", 288, "ISO 3166-2:GH", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Gibraltar", "GI", "GIB", 292, "ISO 3166-2:GI", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Greece", "GR", "GRC", 300, "ISO 3166-2:GR", "Europe", "Europe", "", "150", "039", "");
                // Greenland sits under Americas with "021", like Canada and Bermuda. The region
                // values depend only on what is typed in each row, not on any other property of
                // the entry.
                yield return new Country("Greenland", "GL", "GRL", 304, "ISO 3166-2:GL", "Americas", "Americas", "", "019", "021", "");
                yield return new Country("Grenada", "GD", "GRD", 308, "ISO 3166-2:GD", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Guadeloupe", "GP", "GLP", 312, "ISO 3166-2:GP", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Guam", "GU", "GUM", 316, "ISO 3166-2:GU", "Oceania", "Oceania", "", "009", "057", "");
                yield return new Country("Guatemala", "GT", "GTM", 320, "ISO 3166-2:GT", "Americas", "Americas", "Central America", "019", "419", "013");
                // Unlike the other Europe rows, this one carries a third region text, "Channel
                // Islands", and a final digit string "830". The int 831 is not computed from any
                // of the strings; each value is entered by hand per row.
                yield return new Country("Guernsey", "GG", "GGY", 831, "ISO 3166-2:GG", "Europe", "Europe", "Channel Islands", "150", "154", "830");
                yield return new Country("Guinea", "GN", "GIN", 324, "ISO 3166-2:GN", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Guinea-Bissau", "GW", "GNB", 624, "ISO 3166-2:GW", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Guyana", "GY", "GUY", 328, "ISO 3166-2:GY", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Haiti", "HT", "HTI", 332, "ISO 3166-2:HT", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Heard Island and McDonald Islands", "HM", "HMD", 334, "ISO 3166-2:HM", "Oceania", "Oceania", "", "009", "053", "");
                yield return new Country("Holy See", "VA", "VAT", 336, "ISO 3166-2:VA", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Honduras", "HN", "HND", 340, "ISO 3166-2:HN", "Americas", "Americas", "Central America", "019", "419", "013");
                yield return new Country("Hong Kong", "HK", "HKG", 344, "ISO 3166-2:HK", "Asia", "Asia", "", "142", "030", "");
                yield return new Country("Hungary", "HU", "HUN", 348, "ISO 3166-2:HU", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Iceland", "IS", "ISL", 352, "ISO 3166-2:IS", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("India", "IN", "IND", 356, "ISO 3166-2:IN", "Asia", "Asia", "", "142", "034", "");
                yield return new Country("Indonesia", "ID", "IDN", 360, "ISO 3166-2:ID", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Iran (Islamic Republic of)", "IR", "IRN", 364, "ISO 3166-2:IR", "Asia", "Asia", "", "142", "034", "");
                yield return new Country("Iraq", "IQ", "IRQ", 368, "ISO 3166-2:IQ", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Ireland", "IE", "IRL", 372, "ISO 3166-2:IE", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Isle of Man", "IM", "IMN", 833, "ISO 3166-2:IM", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Israel", "IL", "ISR", 376, "ISO 3166-2:IL", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Italy", "IT", "ITA", 380, "ISO 3166-2:IT", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Jamaica", "JM", "JAM", 388, "ISO 3166-2:JM", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Japan", "JP", "JPN", 392, "ISO 3166-2:JP", "Asia", "Asia", "", "142", "030", "");
                // Jersey shares "Channel Islands" and "830" with Guernsey above. Several entries
                // can carry identical region values and differ only in name and codes, so region
                // fields never identify a single entry.
                yield return new Country("Jersey", "JE", "JEY", 832, "ISO 3166-2:JE", "Europe", "Europe", "Channel Islands", "150", "154", "830");
                yield return new Country("Jordan", "JO", "JOR", 400, "ISO 3166-2:JO", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Kazakhstan", "KZ", "KAZ", 398, "ISO 3166-2:KZ", "Asia", "Asia", "", "142", "143", "");
                yield return new Country("Kenya", "KE", "KEN", 404, "ISO 3166-2:KE", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Kiribati", "KI", "KIR", 296, "ISO 3166-2:KI", "Oceania", "Oceania", "", "009", "057", "");
                // The three-letter code need not begin with the two-letter one ("KP" and "PRK"),
                // so neither code can be computed from the other. The name also contains an
                // apostrophe.
                yield return new Country("Korea (Democratic People's Republic of)", "KP", "PRK", 408, "ISO 3166-2:KP", "Asia", "Asia", "", "142", "030", "");
                yield return new Country("Korea, Republic of", "KR", "KOR", 410, "ISO 3166-2:KR", "Asia", "Asia", "", "142", "030", "");
                yield return new Country("Kuwait", "KW", "KWT", 414, "ISO 3166-2:KW", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Kyrgyzstan", "KG", "KGZ", 417, "ISO 3166-2:KG", "Asia", "Asia", "", "142", "143", "");
                yield return new Country("Lao People's Democratic Republic", "LA", "LAO", 418, "ISO 3166-2:LA", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Latvia", "LV", "LVA", 428, "ISO 3166-2:LV", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Lebanon", "LB", "LBN", 422, "ISO 3166-2:LB", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Lesotho", "LS", "LSO", 426, "ISO 3166-2:LS", "Africa", "Africa", "Southern Africa", "002", "202", "018");
                yield return new Country("Liberia", "LR", "LBR", 430, "ISO 3166-2:LR", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Libya", "LY", "LBY", 434, "ISO 3166-2:LY", "Africa", "Africa", "", "002", "015", "");
                yield return new Country("Liechtenstein", "LI", "LIE", 438, "ISO 3166-2:LI", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("Lithuania", "LT", "LTU", 440, "ISO 3166-2:LT", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Luxembourg", "LU", "LUX", 442, "ISO 3166-2:LU", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("Macao", "MO", "MAC", 446, "ISO 3166-2:MO", "Asia", "Asia", "", "142", "030", "");
                yield return new Country("Madagascar", "MG", "MDG", 450, "ISO 3166-2:MG", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Malawi", "MW", "MWI", 454, "ISO 3166-2:MW", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Malaysia", "MY", "MYS", 458, "ISO 3166-2:MY", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Maldives", "MV", "MDV", 462, "ISO 3166-2:MV", "Asia", "Asia", "", "142", "034", "");
                yield return new Country("Mali", "ML", "MLI", 466, "ISO 3166-2:ML", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Malta", "MT", "MLT", 470, "ISO 3166-2:MT", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Marshall Islands", "MH", "MHL", 584, "ISO 3166-2:MH", "Oceania", "Oceania", "", "009", "057", "");
                yield return new Country("Martinique", "MQ", "MTQ", 474, "ISO 3166-2:MQ", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Mauritania", "MR", "MRT", 478, "ISO 3166-2:MR", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Mauritius", "MU", "MUS", 480, "ISO 3166-2:MU", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                // The int here, 175, lies between rows holding 480 and 484. The ints are not in
                // ascending order along the sequence, so anything that needs ordering by that
                // value must sort.
                yield return new Country("Mayotte", "YT", "MYT", 175, "ISO 3166-2:YT", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Mexico", "MX", "MEX", 484, "ISO 3166-2:MX", "Americas", "Americas", "Central America", "019", "419", "013");
                yield return new Country("Micronesia (Federated States of)", "FM", "FSM", 583, "ISO 3166-2:FM", "Oceania", "Oceania", "", "009", "057", "");
                yield return new Country("Moldova, Republic of", "MD", "MDA", 498, "ISO 3166-2:MD", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Monaco", "MC", "MCO", 492, "ISO 3166-2:MC", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("Mongolia", "MN", "MNG", 496, "ISO 3166-2:MN", "Asia", "Asia", "", "142", "030", "");
                yield return new Country("Montenegro", "ME", "MNE", 499, "ISO 3166-2:ME", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Montserrat", "MS", "MSR", 500, "ISO 3166-2:MS", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Morocco", "MA", "MAR", 504, "ISO 3166-2:MA", "Africa", "Africa", "", "002", "015", "");
                yield return new Country("Mozambique", "MZ", "MOZ", 508, "ISO 3166-2:MZ", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Myanmar", "MM", "MMR", 104, "ISO 3166-2:MM", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Namibia", "NA", "NAM", 516, "ISO 3166-2:NA", "Africa", "Africa", "Southern Africa", "002", "202", "018");
                yield return new Country("Nauru", "NR", "NRU", 520, "ISO 3166-2:NR", "Oceania", "Oceania", "", "009", "057", "");
                yield return new Country("Nepal", "NP", "NPL", 524, "ISO 3166-2:NP", "Asia", "Asia", "", "142", "034", "");
                yield return new Country("Netherlands", "NL", "NLD", 528, "ISO 3166-2:NL", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("New Caledonia", "NC", "NCL", 540, "ISO 3166-2:NC", "Oceania", "Oceania", "", "009", "054", "");
                yield return new Country("New Zealand", "NZ", "NZL", 554, "ISO 3166-2:NZ", "Oceania", "Oceania", "", "009", "053", "");
                yield return new Country("Nicaragua", "NI", "NIC", 558, "ISO 3166-2:NI", "Americas", "Americas", "Central America", "019", "419", "013");
                yield return new Country("Niger", "NE", "NER", 562, "ISO 3166-2:NE", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Nigeria", "NG", "NGA", 566, "ISO 3166-2:NG", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Niue", "NU", "NIU", 570, "ISO 3166-2:NU", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("Norfolk Island", "NF", "NFK", 574, "ISO 3166-2:NF", "Oceania", "Oceania", "", "009", "053", "");
                yield return new Country("North Macedonia", "MK", "MKD", 807, "ISO 3166-2:MK", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Northern Mariana Islands", "MP", "MNP", 580, "ISO 3166-2:MP", "Oceania", "Oceania", "", "009", "057", "");
                yield return new Country("Norway", "NO", "NOR", 578, "ISO 3166-2:NO", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Oman", "OM", "OMN", 512, "ISO 3166-2:OM", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Pakistan", "PK", "PAK", 586, "ISO 3166-2:PK", "Asia", "Asia", "", "142", "034", "");
                yield return new Country("Palau", "PW", "PLW", 585, "ISO 3166-2:PW", "Oceania", "Oceania", "", "009", "057", "");
                yield return new Country("Palestine, State of", "PS", "PSE", 275, "ISO 3166-2:PS", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Panama", "PA", "PAN", 591, "ISO 3166-2:PA", "Americas", "Americas", "Central America", "019", "419", "013");
                yield return new Country("Papua New Guinea", "PG", "PNG", 598, "ISO 3166-2:PG", "Oceania", "Oceania", "", "009", "054", "");
                yield return new Country("Paraguay", "PY", "PRY", 600, "ISO 3166-2:PY", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Peru", "PE", "PER", 604, "ISO 3166-2:PE", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Philippines", "PH", "PHL", 608, "ISO 3166-2:PH", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Pitcairn", "PN", "PCN", 612, "ISO 3166-2:PN", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("Poland", "PL", "POL", 616, "ISO 3166-2:PL", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Portugal", "PT", "PRT", 620, "ISO 3166-2:PT", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Puerto Rico", "PR", "PRI", 630, "ISO 3166-2:PR", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Qatar", "QA", "QAT", 634, "ISO 3166-2:QA", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Réunion", "RE", "REU", 638, "ISO 3166-2:RE", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Romania", "RO", "ROU", 642, "ISO 3166-2:RO", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Russian Federation", "RU", "RUS", 643, "ISO 3166-2:RU", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Rwanda", "RW", "RWA", 646, "ISO 3166-2:RW", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Saint Barthélemy", "BL", "BLM", 652, "ISO 3166-2:BL", "Americas", "Americas", "Caribbean", "019", "419", "029");
                // Another name with commas inside it. Any text format built by joining fields with
                // commas would split this name unless it is quoted.
                yield return new Country("Saint Helena, Ascension and Tristan da Cunha", "SH", "SHN", 654, "ISO 3166-2:SH", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Saint Kitts and Nevis", "KN", "KNA", 659, "ISO 3166-2:KN", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Saint Lucia", "LC", "LCA", 662, "ISO 3166-2:LC", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Saint Martin (French part)", "MF", "MAF", 663, "ISO 3166-2:MF", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Saint Pierre and Miquelon", "PM", "SPM", 666, "ISO 3166-2:PM", "Americas", "Americas", "", "019", "021", "");
                yield return new Country("Saint Vincent and the Grenadines", "VC", "VCT", 670, "ISO 3166-2:VC", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Samoa", "WS", "WSM", 882, "ISO 3166-2:WS", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("San Marino", "SM", "SMR", 674, "ISO 3166-2:SM", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Sao Tome and Principe", "ST", "STP", 678, "ISO 3166-2:ST", "Africa", "Africa", "Middle Africa", "002", "202", "017");
                yield return new Country("Saudi Arabia", "SA", "SAU", 682, "ISO 3166-2:SA", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Senegal", "SN", "SEN", 686, "ISO 3166-2:SN", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Serbia", "RS", "SRB", 688, "ISO 3166-2:RS", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Seychelles", "SC", "SYC", 690, "ISO 3166-2:SC", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Sierra Leone", "SL", "SLE", 694, "ISO 3166-2:SL", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Singapore", "SG", "SGP", 702, "ISO 3166-2:SG", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Sint Maarten (Dutch part)", "SX", "SXM", 534, "ISO 3166-2:SX", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Slovakia", "SK", "SVK", 703, "ISO 3166-2:SK", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("Slovenia", "SI", "SVN", 705, "ISO 3166-2:SI", "Europe", "Europe", "", "150", "039", "");
                // The int here is 90, two digits. If a fixed width of three digits is wanted, as
                // in the digit strings, the caller must pad it, turning 90 into "090", because the
                // int itself stores no padding.
                yield return new Country("Solomon Islands", "SB", "SLB", 90, "ISO 3166-2:SB", "Oceania", "Oceania", "", "009", "054", "");
                yield return new Country("Somalia", "SO", "SOM", 706, "ISO 3166-2:SO", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("South Africa", "ZA", "ZAF", 710, "ISO 3166-2:ZA", "Africa", "Africa", "Southern Africa", "002", "202", "018");
                yield return new Country("South Georgia and the South Sandwich Islands", "GS", "SGS", 239, "ISO 3166-2:GS", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("South Sudan", "SS", "SSD", 728, "ISO 3166-2:SS", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Spain", "ES", "ESP", 724, "ISO 3166-2:ES", "Europe", "Europe", "", "150", "039", "");
                yield return new Country("Sri Lanka", "LK", "LKA", 144, "ISO 3166-2:LK", "Asia", "Asia", "", "142", "034", "");
                yield return new Country("Sudan", "SD", "SDN", 729, "ISO 3166-2:SD", "Africa", "Africa", "", "002", "015", "");
                yield return new Country("Suriname", "SR", "SUR", 740, "ISO 3166-2:SR", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Svalbard and Jan Mayen", "SJ", "SJM", 744, "ISO 3166-2:SJ", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Sweden", "SE", "SWE", 752, "ISO 3166-2:SE", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("Switzerland", "CH", "CHE", 756, "ISO 3166-2:CH", "Europe", "Europe", "", "150", "155", "");
                yield return new Country("Syrian Arab Republic", "SY", "SYR", 760, "ISO 3166-2:SY", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Taiwan, Province of China", "TW", "TWN", 158, "ISO 3166-2:TW", "Asia", "Asia", "", "142", "030", "");
                yield return new Country("Tajikistan", "TJ", "TJK", 762, "ISO 3166-2:TJ", "Asia", "Asia", "", "142", "143", "");
                yield return new Country("Tanzania, United Republic of", "TZ", "TZA", 834, "ISO 3166-2:TZ", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Thailand", "TH", "THA", 764, "ISO 3166-2:TH", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Timor-Leste", "TL", "TLS", 626, "ISO 3166-2:TL", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Togo", "TG", "TGO", 768, "ISO 3166-2:TG", "Africa", "Africa", "Western Africa", "002", "202", "011");
                yield return new Country("Tokelau", "TK", "TKL", 772, "ISO 3166-2:TK", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("Tonga", "TO", "TON", 776, "ISO 3166-2:TO", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("Trinidad and Tobago", "TT", "TTO", 780, "ISO 3166-2:TT", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Tunisia", "TN", "TUN", 788, "ISO 3166-2:TN", "Africa", "Africa", "", "002", "015", "");
                yield return new Country("Turkey", "TR", "TUR", 792, "ISO 3166-2:TR", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Turkmenistan", "TM", "TKM", 795, "ISO 3166-2:TM", "Asia", "Asia", "", "142", "143", "");
                yield return new Country("Turks and Caicos Islands", "TC", "TCA", 796, "ISO 3166-2:TC", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Tuvalu", "TV", "TUV", 798, "ISO 3166-2:TV", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("Uganda", "UG", "UGA", 800, "ISO 3166-2:UG", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                yield return new Country("Ukraine", "UA", "UKR", 804, "ISO 3166-2:UA", "Europe", "Europe", "", "150", "151", "");
                yield return new Country("United Arab Emirates", "AE", "ARE", 784, "ISO 3166-2:AE", "Asia", "Asia", "", "142", "145", "");
                // Names vary widely in length; this one has fifty-two characters. Display code
                // should not assume names are short.
                yield return new Country("United Kingdom of Great Britain and Northern Ireland", "GB", "GBR", 826, "ISO 3166-2:GB", "Europe", "Europe", "", "150", "154", "");
                yield return new Country("United States of America", "US", "USA", 840, "ISO 3166-2:US", "Americas", "Americas", "", "019", "021", "");
                // This entry is listed under Oceania while the row above uses Americas.
                // Related-looking entries are not grouped; each row's region fields stand alone.
                yield return new Country("United States Minor Outlying Islands", "UM", "UMI", 581, "ISO 3166-2:UM", "Oceania", "Oceania", "", "009", "057", "");
                yield return new Country("Uruguay", "UY", "URY", 858, "ISO 3166-2:UY", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Uzbekistan", "UZ", "UZB", 860, "ISO 3166-2:UZ", "Asia", "Asia", "", "142", "143", "");
                yield return new Country("Vanuatu", "VU", "VUT", 548, "ISO 3166-2:VU", "Oceania", "Oceania", "", "009", "054", "");
                yield return new Country("Venezuela (Bolivarian Republic of)", "VE", "VEN", 862, "ISO 3166-2:VE", "Americas", "Americas", "South America", "019", "419", "005");
                yield return new Country("Viet Nam", "VN", "VNM", 704, "ISO 3166-2:VN", "Asia", "Asia", "", "142", "035", "");
                yield return new Country("Virgin Islands (British)", "VG", "VGB", 92, "ISO 3166-2:VG", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Virgin Islands (U.S.)", "VI", "VIR", 850, "ISO 3166-2:VI", "Americas", "Americas", "Caribbean", "019", "419", "029");
                yield return new Country("Wallis and Futuna", "WF", "WLF", 876, "ISO 3166-2:WF", "Oceania", "Oceania", "", "009", "061", "");
                yield return new Country("Western Sahara", "EH", "ESH", 732, "ISO 3166-2:EH", "Africa", "Africa", "", "002", "015", "");
                yield return new Country("Yemen", "YE", "YEM", 887, "ISO 3166-2:YE", "Asia", "Asia", "", "142", "145", "");
                yield return new Country("Zambia", "ZM", "ZMB", 894, "ISO 3166-2:ZM", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
                // Last row. After it the iterator completes, so the cached list holds one element
                // per yield line, 249 here. Adding a country means adding a line in this block,
                // and the change reaches instances on the next process start, since the Lazy list
                // is never rebuilt once created.
                yield return new Country("Zimbabwe", "ZW", "ZWE", 716, "ISO 3166-2:ZW", "Africa", "Africa", "Eastern Africa", "002", "202", "014");
            }

        }

        /// <summary>
        /// Public parameterless constructor. Every construction after the first reuses the cached
        /// list, so creating many instances is cheap and they all see the same Country objects.
        /// </summary>
        public ISO3166()
        {
            // The first access to Value runs the factory, and later accesses return the same list
            // reference. That same List object is passed to Models for every instance. If anything
            // adds to, removes from or reorders it, the change is visible through every ISO3166
            // instance and the static cache alike, unless the Models setter stores its own copy.
            Models = lazyCountries.Value;
        }

    }
}

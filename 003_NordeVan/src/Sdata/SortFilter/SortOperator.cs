/*
 * A sort choice described by code and title, with the codes asc, desc and none held as static
 * strings.
 */
using System;

namespace NordeVan.Sdata.SortFilter
{
    public class SortOperator
    {
        public static readonly string asc = "asc";
        public static readonly string desc = "desc";
        public static readonly string none = "none";
        public SortOperator()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then copies both arguments into the properties
        /// unchecked.
        /// </summary>
        public SortOperator(string code, string title): this()
        {
            this.code = code;
            this.title = title;
        }

        public String code { get; set; }
        public String title { get; set; }
    }
}

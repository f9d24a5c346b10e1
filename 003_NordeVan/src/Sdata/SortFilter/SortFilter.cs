/*
 * Value objects for paging, sorting and filtering an SData list: a pager with a start index and
 * navigation links, sort and filter criteria that keep a field and its name in step and fall back
 * to default operators, and a query object that renders sort and filter text as URL parameters.
 */
using System;

namespace NordeVan.Sdata.SortFilter
{
    public class SdataPager
    {

        /// <summary>
        /// startIndex is 1-based, and totalResult stays 0 until set.
        /// </summary>
        public SdataPager()
        {
            startIndex = 1;
            totalResult = 0;
        }

        public int totalResult { get; set; }
        public int startIndex { get; set; }
        public string first { get; set; }
        public string previous { get; set; }
        public string next { get; set; }
        public string last { get; set; }

        /// <summary>
        /// Clears all four navigation links together and leaves the counters as they are.
        /// </summary>
        public void ResetX3PageLinks()
        {
            first = null;
            previous = null;
            next = null;
            last = null;
        }

    }

    public class FilterCriteria
    {

        private SdataField _field;
        /// <summary>
        /// Setting a field also sets name to its code, which BuildQueryCriteria uses to find the
        /// field again. Setting null leaves the old name.
        /// </summary>
        public SdataField field {
            get
            {
                return _field;
            }
            set
            {
                _field = value;
                if (_field != null)
                {
                    _name = _field.code;
                }
            }
        }

        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        private string _filterOperator;
        public string filterOperator
        {
            // An unset or empty operator reads as like, so a criterion given only a field and a
            // value becomes a contains filter ('%v%').
            get
            {
                if (!string.IsNullOrEmpty(_filterOperator))
                {
                    return _filterOperator;
                }
                else
                {
                    return "like";
                }
            }
            set
            {
                _filterOperator = value;
            }
        }
        public string filterValue { get; set; }
    }


    public class FilterOperator
    {
        public FilterOperator()
        {
        }
        public FilterOperator(string code, string title) : this()
        {
            this.code = code;
            this.title = title;
        }

        public string code { get; set; }
        public string title { get; set; }

        /// <summary>
        /// buildSdataFilter compares against this to keep ne on choice fields.
        /// </summary>
        public static readonly string ne = "ne";

    }

    public class QuerySortFilterCriteria
    {
        public string sort { get; set; }
        public string filter { get; set; }

        /// <summary>
        /// Each part that is present is escaped and prefixed with &amp;, ready to append to an
        /// existing query string. With neither part the result is empty. Example: sort "NAME asc"
        /// gives "&amp;sdataOrderBy=NAME%20asc".
        /// </summary>
        public string getUrlParameters()
        {
            string param = "";
            if (!string.IsNullOrEmpty(sort))
            {
                param += "&sdataOrderBy=" + Uri.EscapeDataString(sort);
            }
            if (!string.IsNullOrEmpty(filter))
            {
                param += "&sdataWhere=" + Uri.EscapeDataString(filter);
            }
            return param;
        }

    }

    public class SortCriteria
    {
        private SdataField _field;
        public SdataField field
        {
            get
            {
                return _field;
            }
            // As with FilterCriteria, assigning a field keeps name equal to its code.
            set
            {
                _field = value;
                if (_field != null)
                {
                    name = _field.code;
                }
            }
        }
        public string name { get; set; }

        private string _sort;
        /// <summary>
        /// Falls back to SortOperator.asc when unset or empty.
        /// </summary>
        public string sort
        {
            get
            {
                if (!string.IsNullOrEmpty(_sort))
                {
                    return _sort;
                }
                return SortOperator.asc;
            }
            set
            {
                _sort = value;
            }
        }
    }

}

/*
 * Holds a page's field definitions and the sort and filter criteria chosen over them, and converts
 * those criteria to and from SData query text. ParseFilter reads a where-clause string back into
 * FilterCriteria, maps each term onto a known field and restores UI operators such as like_s,
 * empty or notempty. BuildQueryCriteria goes the other way: it checks each criterion's name
 * against the fields dictionary and joins the built terms into a QuerySortFilterCriteria. Both
 * directions need the fields loaded first. The layout classes hold ordered, JSON-serializable
 * column items.
 */
using Newtonsoft.Json;
using NordeVan.Sdata.SortFilter;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace NordeVan.Sdata {

    public class SdataPage : IDisposable
    {
        /// <summary>
        /// Keyed by field code. ParseFilter, BuildQueryCriteria and the validators all look fields
        /// up by that key, so criteria naming a code that is not here are dropped.
        /// </summary>
        public SdataFieldDict fields;
        public SdataPageLayout layout { get; set; }

        /// <summary>
        /// Criteria refer to fields by name, and BuildQueryCriteria looks up each criterion's field
        /// again before using it.
        /// </summary>
        public List<SortCriteria> sortCriterias { get; set; }
        public List<FilterCriteria> filterCriterias { get; set; }
        /// <summary>
        /// Set only while a dialog opened by ShowProgressForm(true) is up.
        /// </summary>
        public ProgressDialog ProgressDialog { get; set; }

        public SdataPage()
        {
            fields = new SdataFieldDict();
            sortCriterias = new List<SortCriteria>();
            filterCriterias = new List<FilterCriteria>();
            layout = new SdataPageLayout();
        }

        /// <summary>
        /// Only drops the references, so later calls that read fields or the criteria lists will
        /// meet null.
        /// </summary>
        public virtual void Dispose()
        {
            fields = null;
            sortCriterias = null;
            filterCriterias = null;
        }

        /// <summary>
        /// Showing a second time while a dialog exists does nothing. Refresh paints the new dialog
        /// at once instead of waiting for the message loop.
        /// </summary>
        public virtual void ShowProgressForm(bool show)
        {
            if (show)
            {
                if (ProgressDialog == null)
                {
                    ProgressDialog = new ProgressDialog();
                    ProgressDialog.StartPosition = FormStartPosition.CenterScreen;
                    ProgressDialog.TopMost = true;
                    ProgressDialog.Show();
                    ProgressDialog.Refresh();
                }
            }
            else
            {
                // Hiding closes the dialog and forgets it, so the next show creates a fresh one.
                // Hiding when none is open does nothing.
                if (ProgressDialog != null)
                {
                    ProgressDialog.Close();
                }
                ProgressDialog = null;
            }
        }

        /// <summary>
        /// Uses the same key that criteria names and ParseFilter look up.
        /// </summary>
        public void AddField(SdataField field)
        {
            fields.Add(field.code, field);
        }

        /// <summary>
        /// Criteria are cleared as well, because they name fields that would no longer be in the
        /// dictionary.
        /// </summary>
        public virtual void ClearFields()
        {
            fields.Clear();
            sortCriterias.Clear();
            filterCriterias.Clear();
        }

        /// <summary>
        /// A field qualifies only if it is flagged filterable and has one of the listed types.
        /// Other types, such as application/x-quantity, are left out even when flagged. The result
        /// follows the dictionary's enumeration order.
        /// </summary>
        public List<SdataField> GetFilterableFields()
        {
            List<SdataField> filterableFields = new List<SdataField>();
            foreach (KeyValuePair<string, SdataField> kvp in fields)
            {
                SdataField field = kvp.Value;
                if (!field.filterable)
                {
                    continue;
                }
                switch (field.type)
                {
                    case "application/x-string":
                    case "application/x-boolean":
                    case "application/x-choice":
                    case "application/x-integer":
                    case "application/x-decimal":
                    case "application/x-time":
                    case "application/x-date":
                    case "application/x-datetime":
                    case "application/x-reference":
                        filterableFields.Add(field);
                        break;
                }
            }
            return filterableFields;
        }

        /// <summary>
        /// Unlike filtering, any type qualifies once the sortable flag is set.
        /// </summary>
        public List<SdataField> GetSortableFields()
        {
            List<SdataField> sortableFields = new List<SdataField>();
            foreach (KeyValuePair<string, SdataField> kvp in fields)
            {
                SdataField field = kvp.Value;
                if (!field.sortable)
                {
                    continue;
                }
                sortableFields.Add(field);
            }
            return sortableFields;
        }

        /// <summary>
        /// Rebuilds filterCriterias from a where-clause in the form BuildQueryCriteria writes. In
        /// each term, the text up to the first space is the field code (with any upper(...)
        /// removed), the next word is the operator and the rest is the value. Terms with an unknown
        /// field, a missing operator or value, or an unsupported operator are skipped. Example:
        /// "(upper(NAME) like 'AB%')" gives field NAME, operator like_s and value AB.
        /// </summary>
        public void ParseFilter(string filter)
        {
            // Existing criteria are replaced, not merged.
            filterCriterias.Clear();
            // Splits on " and " with its spaces, outside quotes only (an even number of quotes
            // follows it), so a quoted value containing " and " stays whole.
            string[] filterCriteriaList = Regex.Split(filter, " and (?=(?:[^']*'[^']*')*[^']*$)");
            foreach (string filterCriteria in filterCriteriaList)
            {
                // Removes only leading '(' and trailing ')' characters, so "(upper(NAME) eq 'X')"
                // becomes "upper(NAME) eq 'X'" and the inner parenthesis is left for the upper(
                // check below.
                string f = filterCriteria.Trim(new char[] { '(', ')' });
                FilterCriteria criteria = new FilterCriteria();
                int pos1 = f.IndexOf(' ');
                if (pos1 >= 0)
                {
                    string fieldCode = f.Substring(0, pos1);
                    // Undoes the upper(...) wrapping that wrapSdataFilter adds, so "upper(NAME)"
                    // becomes "NAME".
                    int pos2 = fieldCode.IndexOf("upper(");
                    if (pos2 >= 0)
                    {
                        fieldCode = fieldCode.Substring(pos2 + "upper(".Length);
                        fieldCode = fieldCode.Trim(new char[] { ')' });
                    }
                    if (fields.ContainsKey(fieldCode))
                    {
                        criteria.field = fields[fieldCode];
                        if (criteria.field == null) continue;
                        f = f.Substring(pos1 + 1);
                        pos1 = f.IndexOf(' ');
                        if (pos1 >= 0)
                        {
                            criteria.filterOperator = f.Substring(0, pos1);
                            // The value is everything after the operator's space, so a value that
                            // contains spaces stays whole.
                            string value1 = f.Substring(pos1 + 1);
                            switch (criteria.filterOperator)
                            {
                                case "none":
                                    value1 = value1.Trim(new char[] { '\'' });
                                    break;
                                // Turns the % placement back into the three like variants: 'AB%'
                                // gives like_s, '%AB' gives like_e and '%AB%' stays like, each
                                // with value AB. Doubled quotes are then undone.
                                case "like":
                                    value1 = value1.Trim(new char[] { '\'' });
                                    if (!value1.StartsWith("%"))
                                    {
                                        value1 = value1.TrimEnd(new char[] { '%' });
                                        criteria.filterOperator = "like_s";
                                    }
                                    else if (!value1.EndsWith("%"))
                                    {
                                        value1 = value1.TrimStart(new char[] { '%' });
                                        criteria.filterOperator = "like_e";
                                    }
                                    else
                                    {
                                        value1 = value1.Trim(new char[] { '%' });
                                    }
                                    value1 = value1.Replace("''", "'");
                                    break;
                                // eq '' and ne '' are what buildSdataFilter writes for empty and
                                // notempty, so they are turned back into those operators with an
                                // empty value.
                                case "eq":
                                    if (value1 == "''")
                                    {
                                        value1 = "";
                                        criteria.filterOperator = "empty";
                                    }
                                    break;
                                case "ne":
                                    if (value1 == "''")
                                    {
                                        value1 = "";
                                        criteria.filterOperator = "notempty";
                                    }
                                    break;
                                case "ge":
                                case "gt":
                                case "le":
                                case "lt":
                                    break;
                                // This continue applies to the foreach loop, so the whole term is
                                // dropped.
                                default: continue; // unknown operator
                            }
                            // For choice fields, a stored key is replaced by its display text from
                            // choiceEnum. findChoiceValue maps it back to a key when the filter is
                            // built again.
                            if (criteria.field.type == "application/x-choice" && criteria.field.choiceEnum != null && criteria.field.choiceEnum.ContainsKey(value1))
                            {
                                value1 = criteria.field.choiceEnum[value1];
                            }
                            // Date, datetime and time values are converted by SdataCulture. Other
                            // values have * turned into %, outer single and double quotes stripped
                            // and, unless the operator is a like variant, doubled quotes undone:
                            // eq 'O''Brien' gives O'Brien.
                            switch (criteria.field.valueType)
                            {
                                case "application/x-date":
                                case "application/x-datetime":
                                case "application/x-time":
                                    value1 = SdataCulture.instance.ParseFilterDate(value1, criteria.field.valueType);
                                    break;
                                default:
                                    value1 = value1.Replace("*", "%");
                                    value1 = value1.Trim(new char[] { '\'' });
                                    value1 = value1.Trim(new char[] { '\"' });
                                    if (!criteria.filterOperator.StartsWith("like"))
                                    {
                                        value1 = value1.Replace("''", "'");
                                    }
                                    break;
                            }
                            criteria.filterValue = value1;
                            filterCriterias.Add(criteria);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the choiceEnum key whose display value matches value1, ignoring case. An exact
        /// match wins; otherwise the first value containing value1 is taken, in enumeration order.
        /// With no match, the lowercased input is returned. Example: with {"1": "Open", "2":
        /// "Closed"}, "open" gives "1" and "los" gives "2".
        /// </summary>
        private string findChoiceValue(SdataField field, string value1)
        {
            value1 = value1.ToLower();
            foreach (KeyValuePair<string, string> kvp in field.choiceEnum)
            {
                if (kvp.Value.ToLower() == value1)
                {
                    return kvp.Key;
                }
            }
            foreach (KeyValuePair<string, string> kvp in field.choiceEnum)
            {
                if (kvp.Value.ToLower().IndexOf(value1) >= 0)
                {
                    return kvp.Key;
                }
            }
            return value1;
        }

        /// <summary>
        /// Turns one UI criterion into a single parenthesised term. It returns null for operator
        /// none, and for an empty value under any operator other than empty and notempty. Choice
        /// fields are reduced to a key compared with eq or ne, date fields to a comparison
        /// operator, and the like variants get their % wildcards here.
        /// </summary>
        private string buildSdataFilter(SdataField field, string filterOperator, string value1)
        {
            if (filterOperator == "none")
            {
                return null;
            }
            string comparisonValue = "";
            switch (filterOperator)
            {
                // empty and notempty compare against the literal '' and skip the value check, so
                // they work without a value.
                case "empty":
                    comparisonValue = "''";
                    filterOperator = "eq";
                    return wrapSdataFilter(field, filterOperator, comparisonValue);
                case "notempty":
                    comparisonValue = "''";
                    filterOperator = "ne";
                    return wrapSdataFilter(field, filterOperator, comparisonValue);
                default:
                    if (string.IsNullOrEmpty(value1))
                    {
                        return null;
                    }
                    break;
            }
            // Choice fields compare by equality only, so like and the comparison operators become
            // eq, while ne is kept.
            if (field.type == "application/x-choice" && field.choiceEnum != null)
            {
                value1 = findChoiceValue(field, value1);
                if (filterOperator != FilterOperator.ne)
                {
                    filterOperator = "eq";
                }
            }
            // Choice and numeric value types go in unquoted, and dates are formatted by
            // SdataCulture. All other values are quoted with embedded quotes doubled and * as the
            // wildcard, so O'Brien becomes 'O''Brien'.
            switch (field.valueType)
            {
                case "application/x-choice":
                    comparisonValue = value1;
                    break;
                case "application/x-boolean":
                case "application/x-integer":
                case "application/x-decimal":
                case "application/x-quantity":
                    comparisonValue = value1;
                    break;
                case "application/x-date":
                case "application/x-datetime":
                case "application/x-time":
                    comparisonValue = SdataCulture.instance.BuildFilterDate(value1);
                    // Any other operator on a date, such as like, becomes ge, so the date acts as
                    // a lower bound.
                    if (filterOperator != "gt" && filterOperator != "ge" && filterOperator != "le" && filterOperator != "lt" && filterOperator != "eq" && filterOperator != "ne")
                    {
                        filterOperator = "ge";
                    }
                    break;
                default:
                    value1 = value1.Replace("*", "%");
                    comparisonValue = "'" + value1.Replace("'", "''") + "'";
                    break;
            }
            // Each like variant rebuilds the quoted value from value1 with its wildcard placement:
            // like gives '%v%', like_s gives 'v%' and like_e gives '%v'. The last two are sent as
            // plain like, which ParseFilter reverses.
            switch (filterOperator)
            {
                case "like":
                    {
                        comparisonValue = "'%" + value1.Replace("'", "''") + "%'";
                    }
                    break;
                case "like_s":
                    {
                        comparisonValue = "'" + value1.Replace("'", "''") + "%'";
                        filterOperator = "like";
                    }
                    break;
                case "like_e":
                    {
                        comparisonValue = "'%" + value1.Replace("'", "''") + "'";
                        filterOperator = "like";
                    }
                    break;
            }
            return wrapSdataFilter(field, filterOperator, comparisonValue);
        }

        /// <summary>
        /// For fields marked filterableUpper, both sides are upper-cased. QueryCode NAME with 'ab%'
        /// gives "(upper(NAME) like 'AB%')". An empty comparison value leaves the field unwrapped.
        /// </summary>
        private string wrapSdataFilter(SdataField field, string filterOperator, string comparisonValue)
        {
            string fieldCode = field.QueryCode;
            if (!string.IsNullOrEmpty(comparisonValue) && field.filterableUpper)
            {
                comparisonValue = comparisonValue.ToUpper();
                fieldCode = "upper(" + fieldCode + ")";
            }
            return "(" + fieldCode + " " + filterOperator + " " + comparisonValue + ")";
        }

        /// <summary>
        /// Builds the sort and filter strings for the query. Sort terms take the form "QueryCode
        /// direction" and are joined by commas, e.g. "NAME asc,DATE desc". Filter terms are joined
        /// with " and ", the separator ParseFilter splits on. Invalid criteria and filters that
        /// build to null are skipped, and sort or filter stays null when nothing remains.
        /// </summary>
        public QuerySortFilterCriteria BuildQueryCriteria()
        {
            QuerySortFilterCriteria query = new QuerySortFilterCriteria();
            List<string> sortTerms = new List<string>();
            foreach (SortCriteria criteria in sortCriterias)
            {
                if (!ValidateSortCriteria(criteria))
                {
                    continue;
                }
                // Looks the field up again by name so the term uses the page's current definition.
                criteria.field = fields[criteria.name];
                sortTerms.Add(criteria.field.QueryCode + " " + criteria.sort);
            }
            if (sortTerms.Count > 0)
            {
                query.sort = string.Join(",", sortTerms.ToArray());
            }
            List<string> filterTerms = new List<string>();
            foreach (FilterCriteria criteria in filterCriterias)
            {
                if (!ValidateFilterCriteria(criteria))
                {
                    continue;
                }
                criteria.field = fields[criteria.name];
                string f = buildSdataFilter(criteria.field, criteria.filterOperator, criteria.filterValue);
                if (!string.IsNullOrEmpty(f))
                {
                    filterTerms.Add(f);
                }
            }
            if (filterTerms.Count > 0)
            {
                query.filter = string.Join(" and ", filterTerms.ToArray());
            }
            return query;
        }

        /// <summary>
        /// A criterion is usable only when its name is non-empty and present in the dictionary.
        /// </summary>
        public bool ValidateSortCriteria(SortCriteria criteria)
        {
            if (string.IsNullOrEmpty(criteria.name) || !fields.ContainsKey(criteria.name))
            {
                return false;
            }
            return true;
        }

        public bool ValidateFilterCriteria(FilterCriteria criteria)
        {
            if (string.IsNullOrEmpty(criteria.name) || !fields.ContainsKey(criteria.name))
            {
                return false;
            }
            return true;
        }
    }

    public class SdataPageLayout
    {
        public SdataPageLayout()
        {
            items = new List<NordeVan.Sdata.SdataPageLayoutItem>();
        }

        public List<SdataPageLayoutItem> items { get; set; }

        /// <summary>
        /// Replaces the items with those of newLayout; the list shares the same item objects rather
        /// than copies.
        /// </summary>
        public void LoadNewLayout(NordeVan.Sdata.SdataPageLayout newLayout)
        {
            items.Clear();
            foreach (SdataPageLayoutItem item in newLayout.items)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Adds one item per field, in dictionary enumeration order, with only Code set.
        /// </summary>
        public void LoadDefaultLayout(SdataFieldDict fields)
        {
            items.Clear();
            foreach (KeyValuePair<string, SdataField> kvp in fields)
            {
                AddItem(kvp.Value.code);
            }
        }

        /// <summary>
        /// Returns the new item so the caller can fill in Title, Items or Field.
        /// </summary>
        public SdataPageLayoutItem AddItem(string code)
        {
            SdataPageLayoutItem item = new SdataPageLayoutItem(code);
            items.Add(item);
            return item;
        }
    }

    /// <summary>
    /// A layout entry serialized with lower-case JSON names, where Items nests child entries. Field
    /// and ArrayFieldItem are left out of JSON.
    /// </summary>
    public class SdataPageLayoutItem
    {
        public SdataPageLayoutItem()
        {
        }

        public SdataPageLayoutItem(string code) : this()
        {
            this.Code = code;
        }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "items")]
        public List<SdataPageLayoutItem> Items { get; set; }

        [JsonIgnore]
        public SdataField Field { get; set; }

        [JsonIgnore]
        public SdataPageLayoutItem ArrayFieldItem { get; set; }
    }

    /// <summary>
    /// Groups a data source of type T with a layout, fields and a result of type R.
    /// </summary>
    public class SdataPagePayload<T, R> where T : SdataDataSource
    {
        public T datasource { get; set; }
        public SdataPageLayout layout { get; set; }
        public SdataFieldDict fields { get; set; }
        public R result { get; set; }
    }
}

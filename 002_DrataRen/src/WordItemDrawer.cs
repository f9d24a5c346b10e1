/*
 * Writes one data value into a Word range, which is either a bare range given with its field or
 * the range of a content control whose tag names the field. The control constructor parses the tag
 * into an optional display prefix, an optional $sum(...) wrapper, and then either "list.code" or
 * "code"; the field is looked up in the page's fields. Render sends image fields to picture
 * replacement and everything else to text rendering. Text rendering covers sums over a list, text
 * blobs inserted as RTF or HTML files, barcode field codes, and type-based formatting that uses
 * the server and local cultures.
 */
using NordeVan;
using NordeVan.Connection;
using NordeVan.Sdata;
using NordeVan.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace DrataRen
{
    public class WordItemDrawer
    {
        /// <summary>
        /// Target width in points, used when Display holds no positive integer width.
        /// </summary>
        private const int IMG_MAX_WIDTH = 454;
        /// <summary>
        /// Bare-range form: it always counts as simple and has no tag or control, so Range returns
        /// the stored range.
        /// </summary>
        public WordItemDrawer(Range range, SdataField field, WordPage page)
        {
            this.Page = page;
            this.IsSimple = true;
            this.Field = field;
            this.range = range;
        }
        /// <summary>
        /// Trace: the tag "200:$sum(lines.amount)" gives Display "200", IsSumFormula true, ListCode
        /// "lines" and Code "amount". Only the first colon and the first dot split the tag, so
        /// "a.b.c" gives ListCode "a" and Code "b.c".
        /// </summary>
        public WordItemDrawer(ContentControl control, WordPage page)
        {
            this.Page = page;
            this.Control = control;
            this.Tag = control.Tag;
            int ind = Tag.IndexOf(":");
            if (ind > -1)
            {
                Display = Tag.Substring(0, ind);
                Tag = Tag.Substring(ind + 1);
            }
            Match sumMatch = sumRegex.Match(Tag);
            if (sumMatch.Success)
            {
                IsSumFormula = true;
                Tag = sumMatch.Groups["exp"].Value;
            }
            ind = Tag.IndexOf(".");
            if (ind >= 0)
            {
                ListCode = Tag.Substring(0, ind);
                Code = Tag.Substring(ind + 1);
                // A list member counts as simple only when it is summed, because the sum turns the
                // list into one value.
                this.IsSimple = IsSumFormula;

                ListField = page.fields.GetField(ListCode);
                // A list field that has an item field uses that item field whatever Code says;
                // otherwise Code is looked up among the list's fields. An unknown list leaves
                // Field null, so Render writes placeholder text.
                if(ListField != null)
                {
                   if(ListField.listItemField != null )
                   {
                        Field = ListField.listItemField;
                   } else
                   {
                        this.Field = this.ListField.fields.GetField(Code);
                   }
                }
                
                
            }
            else
            {
                ListCode = "";
                Code = Tag;
                this.IsSimple = true;
                this.Field = page.fields.GetField(Code);
            }
        }

        public WordPage Page { get; set; }
        public ContentControl Control { get; set; }
        private Range range;
        /// <summary>
        /// When a control is present, its range always wins and the setter's value is ignored.
        /// </summary>
        public Range Range
        {
            get
            {
                if (Control != null)
                {
                    return Control.Range;
                }
                return range;
            }
            set
            {
                this.range = value;
            }
        }

        public String Tag { get; set; }
        public String Display { get; set; }
        /// <summary>
        /// The greedy capture runs to the last closing parenthesis, and the pattern is not
        /// anchored, so "$sum(lines.qty)" yields "lines.qty" wherever it appears in the tag.
        /// </summary>
        public static Regex sumRegex = new Regex(@"\$sum\((?<exp>.*)\)");
        public String Code { get; set; }
        public String ListCode { get; set; }
        public bool IsSimple { get; set; }
        public bool IsSumFormula { get; set; }
        public SdataField ListField { get; set; }
        public SdataField Field { get; set; }
        /// <summary>
        /// Only the "application/x-image" and "image" types take the picture path. A null Field
        /// goes to renderText, which writes a placeholder, and table is used only by the picture
        /// path.
        /// </summary>
        public void Render(Object dataValue, Document doc, WordRecordData allData, Table table = null)
        {
            if (Field != null 
                && (Field.type == "application/x-image" 
                    || Field.type == "image"))
            {
                renderImage(dataValue, doc, table);
            }
            else
            {
                renderText(dataValue, doc, allData);
            }
        }

        /// <summary>
        /// The table's font is unhidden while the picture is replaced and set hidden again in
        /// finally, so a given table ends hidden even when a step throws.
        /// </summary>
        public void renderImage(Object data, Document doc, Table table)
        {
            bool inserted = false;
            try
            {
                if (table != null)
                {
                    table.Range.Font.Hidden = 0;
                }
                if (Field != null && data != null)
                {
                    // data must be a JObject describing a binary with a URL. The downloaded file
                    // is deleted once the picture is inserted.
                    String fileName = ServerImageProvider.Download(SdataBinary.DeserializeJValue((JObject)data).url);
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        // The size of the first existing picture is remembered so that the new
                        // picture can be fitted to it. A value of -1 marks that no picture was
                        // there.
                        float previousWidth = -1f, previousHeight = -1f;
                        if (Range.InlineShapes.Count > 0)
                        {
                            previousWidth = Range.InlineShapes[1].Width;
                            previousHeight = Range.InlineShapes[1].Height;
                            Range.InlineShapes[1].Delete();
                        }
                        doc.InlineShapes.AddPicture(fileName, false, true, Range);
                        inserted = true;
                        // Resizing happens only when an earlier picture with a positive size
                        // existed; a first insertion keeps the picture's own size.
                        if (Range.InlineShapes.Count > 0 && previousWidth > 0 && previousHeight > 0)
                        {
                            InlineShape shape = Range.InlineShapes[1];
                            //consider orignal size as 100%
                            float view = 100;
                            shape.ScaleHeight = view;
                            shape.ScaleWidth = view;
                            // Trace: with Display "200" and a new picture 400 pt wide, view is
                            // 100*200/400 = 50, so both scales become 50%. A non-numeric or
                            // non-positive Display uses 454, and a picture already narrower than
                            // the width stays at 100%.
                            if (Display != null)
                            {
                                // Display holds the width of the image
                                float width = IMG_MAX_WIDTH;
                                try
                                {
                                    width = System.Convert.ToInt32(Display);
                                }
                                catch (Exception)
                                {
                                    width = -1f;
                                }
                                if (width <= 0f)
                                {
                                    width = IMG_MAX_WIDTH;
                                }
                                if (shape.Width > width)
                                {
                                    view = 100 * width / shape.Width;
                                    shape.ScaleHeight = view;
                                    shape.ScaleWidth = view;
                                }
                            }
                            else
                            {
                                // no width given for the image
                                float percentH = 100;
                                float percentW = 100;
                                if (shape.Width > previousWidth)//test to be reduced
                                {
                                    percentW = 100 * previousWidth / shape.Width;
                                }
                                if (shape.Height > previousHeight)
                                {
                                    percentH = 100 * previousHeight / shape.Height;
                                }
                                view = Math.Min(percentW, percentH);
                                shape.Width = previousWidth;
                                shape.Height = previousHeight;
                                shape.ScaleHeight = view;
                                shape.ScaleWidth = view;
                            }
                        }
                        renderLink(data);
                        System.IO.File.Delete(fileName);
                    }
                }
                // When nothing was inserted (no field, null data or a failed download), any old
                // picture is replaced by a transparent image so that stale content does not
                // remain.
                if (!inserted)
                {
                    if (Range.InlineShapes.Count > 0)
                    {
                        Range.InlineShapes[1].Delete();
                    }
                    doc.InlineShapes.AddPicture(ServerImageProvider.getTransparentImage(), false, true, Range);
                }
            }
            finally
            {
                if (table != null)
                {
                    table.Range.Font.Hidden = 1;
                }
            }
        }

        /// <summary>
        /// An empty value shows the field title while form design is on or started (a single space
        /// for a tag that names no field); otherwise it writes a single space, so the range is never
        /// emptied.
        /// </summary>
        private void setRangeText(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                switch (Page.FormDesignStatus)
                {
                    case FormsDesignStatus.Entered:
                    case FormsDesignStatus.Enabling:
                        value = Field != null ? Field.title : " ";
                        break;
                    default:
                        value = " ";
                        break;
                }
            }
            Range.Text = value;
        }

        /// <summary>
        /// A null field or value writes the placeholder. Sums read the whole record set, blob types
        /// take the file-insert path and return early, and everything else is parsed and then
        /// formatted.
        /// </summary>
        private void renderText(Object dataValue, Document doc, WordRecordData allData)
        {
            if(Field == null || dataValue == null)
            {
                setRangeText(null);
                return;
            }

            String value = null;
            if (IsSumFormula)
            {
                value = calculateSum(allData);
            }
            else
            {
                if (SdataFieldType.IsBlob(Field.type))
                {
                    renderClob(dataValue, doc);
                    return;
                }
                value = formatValue(parseValue(this.Field, dataValue, allData));
            }
            // The barcode branch edits the code of the range's first Word field, which must exist.
            // The first double-quoted string in that code is replaced with the quoted value; when
            // there is no quoted string or the value is a single space, the code text is cleared
            // instead.
            if (!String.IsNullOrEmpty(this.Range.Text) && this.Range.Text.Contains("DISPLAYBARCODE"))
            {
                // Form design is switched on for the edit and set to false afterwards, whatever
                // its earlier state.
                this.Page.FormDesignEnabled = true;
                Range rg = this.Range.Fields[1].Code;
                Match TexteBarCode = System.Text.RegularExpressions.Regex.Match(rg.Text, @"\""[^\""]*\""");
                // si TexteBarCode affecté ne contient rien ou un espace
                if (TexteBarCode.ToString() != "" && value != " ")
                {
                    rg.Text = rg.Text.Replace(TexteBarCode.ToString(), "\"" + value + "\"");
                }
                else
                {
                    rg.Text = "";
                }
                this.Page.FormDesignEnabled = false;
            }
            else
           { 
              setRangeText(value);
            }
            renderLink(dataValue);
        }

        /// <summary>
        /// A fetch error is shown to the user and leaves clob null, as does a blob without a URL.
        /// In both cases the range falls back to setRangeText(null).
        /// </summary>
        private void renderClob(Object dataValue, Document doc)
        {
            String clob = null;
            SdataClob blob = SdataClob.DeserializeJValue((JObject)dataValue);
            if (blob != null && !String.IsNullOrEmpty(blob.url))
            {
                using (X3WebClient wc = new X3WebClient())
                {
                    try
                    {
                        clob = wc.GetClob(blob.url, Field.type);
                    }
                    catch (Exception e)
                    {
                        MessageHelper.ShowError(String.Format(WelroDorStrings.Get("renderClob"), Field.GetTitle(), e.Message));
                    }
                }
                if (!String.IsNullOrEmpty(clob))
                {
                    string extractedResp = String.Empty;
                    if (clob.ToLower().StartsWith(@"{\rtf"))
                    {
                        // Trace: "{\rtf1 {\rtf1 B}}" splits into [" ", " B}}"], so tmp starts as
                        // "{\rtf1 B}}". The loop cuts the last "}" twice, giving "{\rtf1 B", and
                        // one "}" is added back to make "{\rtf1 B}". Nested wrappers are reduced
                        // to the innermost document this way.
                        var content = clob.Split(new string[] { @"{\rtf1" }, StringSplitOptions.RemoveEmptyEntries);
                        string tmp = @"{\rtf1" + content[content.Length - 1];
                        for (var i = 0; i < content.Length; i++)
                        {
                            tmp = tmp.Substring(0, tmp.LastIndexOf("}"));
                        }
                        tmp += "}";
                        clob = tmp;
                        extractedResp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".rtf");
                        System.IO.File.WriteAllText(extractedResp, clob);
                    }
                    else
                    {
                        // Non-RTF text is wrapped in html tags and inserted from a .html file so
                        // that Word reads it as markup.
                        extractedResp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".html");
                        System.IO.File.WriteAllText(extractedResp, "<html>" + clob + "</html>");
                    }
                    // The range is emptied first so that the inserted file replaces the old
                    // content; the temporary file is deleted after insertion.
                    Range.Text = "";
                    Range.InsertFile(extractedResp);
                    System.IO.File.Delete(extractedResp);
                    return;
                }
            }
            setRangeText(clob);
        }

        private void renderLink(Object dataValue)
        {

        }

        private void renderBarcode(Object dataValue, Document doc, Range aRange, string tagName)
        {
            String value = parseValue(Field, dataValue, null);
            value = formatValue(value);

            try
            {
                aRange.Text = aRange.Text.Replace("<" + tagName + ">", value);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sums numeric members of the list; other types are joined with ", ". A missing list or a
        /// list field that is not an array gives "&lt;error&gt;". The root list's records are under
        /// "resources".
        /// </summary>
        private String calculateSum(WordRecordData pageData)
        {
            // The root list code is swapped for the key under which the root records are stored;
            // any other list is read by its own code.
            Object arrayData = pageData.GetDataValue(ListCode == WordTableBuilder.QUERY_ROOT_FIELD_CODE ? WordTableBuilder.QUERY_ROOT_FIELD_DATA_CODE : ListCode);
            // When the list is missing or is not an array, the method returns "<error>", and that
            // text is then written into the range.
            if (ListField.type == "application/x-array" && arrayData != null)
            {
                List<WordRecordData> list = WordRecordData.DeserializeList(arrayData);
                decimal numberResult = 0;
                string stringResult = null;
                foreach (WordRecordData listData in list)
                {
                    Object internalData = listData[Code];
                    String parsed = parseValue(Field, internalData, null);
                    switch (Field.type)
                    {
                        case "application/x-decimal":
                        case "application/x-quantity":
                            // Trace: members "1.5" and "2.25" give 3.75, which is then formatted
                            // by the field type. Integers are summed into the same decimal.
                            numberResult += decimal.Parse(parsed);
                            break;
                        case "application/x-integer":
                            numberResult += long.Parse(parsed);
                            break;
                        default:
                            if (stringResult != null)
                            {
                                stringResult = stringResult + ", " + parsed;
                            }
                            else
                            {
                                stringResult = parsed;
                            }
                            break;
                    }
                }
                // An empty list gives formatValue("0") for numeric types but null for others, and
                // null becomes a placeholder when it is written.
                switch (Field.type)
                {
                    case "application/x-decimal":
                    case "application/x-quantity":
                    case "application/x-integer":
                        return formatValue(numberResult.ToString());
                    default:
                        return stringResult;
                }
            }
            return "<error>";
        }

        /// <summary>
        /// String input is read with the server culture and rewritten with decimal.ToString().
        /// Under a server culture with a comma decimal separator, "1,5" becomes the value 1.5.
        /// Non-string input is simply converted with ToString.
        /// </summary>
        private String parseDecimal(Object data)
        {
            if (data is String)
            {
                decimal decimalValue = decimal.Parse((String)data, SdataCulture.instance.ServerCulture);
                return decimalValue.ToString();
            }
            return data.ToString();
        }

        /// <summary>
        /// Null gives "". For decimal and quantity types, an empty string stays empty instead of
        /// being parsed. Display lookups need recordData, which calculateSum does not pass.
        /// </summary>
        private String parseValue(SdataField field, Object data, WordRecordData recordData = null)
        {
            if (data == null)
            {
                return "";
            }
            String value = data.ToString();
            switch (field.type)
            {
                case "application/x-decimal":
                    value = data.Equals("") ? "" : parseDecimal(data);
                    break;
                case "application/x-quantity":
                    value = data.Equals("") ? "" : parseDecimal(data);
                    // Trace: with unitField "UOM" and Display "$symbol", the value becomes the
                    // record's "UOM_unit_symbol", or "UOM" when that key is absent. The number is
                    // replaced, not suffixed, and any other Display keeps the number.
                    if (recordData != null && !String.IsNullOrEmpty(Display) && !String.IsNullOrEmpty(field.unitField))
                    {
                        Object unit = recordData.GetDataValue(field.unitField);
                        if (unit != null)
                        {
                            String suffix = null;
                            switch (Display)
                            {
                                case "$symbol":
                                    suffix = "_unit_symbol";
                                    break;
                                case "$description":
                                    suffix = "_description";
                                    break;
                                case "$title":
                                    suffix = "_title";
                                    break;
                                default:
                                    break;
                            }
                            if (suffix != null)
                            {
                                Object unitText = recordData.GetDataValue(field.unitField + suffix);
                                value = (unitText ?? unit).ToString();
                            }
                        }
                    }
                    break;
                case "application/x-reference":
                    // "$description" prefers code_description, then code_title; "$title" uses only
                    // code_title. When nothing is found, the raw value is kept.
                    if (recordData != null && !String.IsNullOrEmpty(Display))
                    {
                        Object title = recordData.GetDataValue(field.code + "_title");
                        switch (Display)
                        {
                            case "$description":
                                Object description = recordData.GetDataValue(field.code + "_description");
                                if (description != null)
                                {
                                    value = description.ToString();
                                }
                                else if (title != null)
                                {
                                    value = title.ToString();
                                }
                                break;
                            case "$title":
                                if (title != null)
                                {
                                    value = title.ToString();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// An empty value becomes a single space, which the barcode branch treats as empty.
        /// valueType takes priority over type.
        /// </summary>
        private String formatValue(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return " ";
            }
            // Any parse failure is swallowed, and the value is returned as it was passed in, since
            // it is only reassigned after a successful parse.
            try
            {
                DateTime dateValue;
                String type = Field.valueType;
                if (String.IsNullOrEmpty(type))
                {
                    type = Field.type;
                }
                switch (type)
                {
                    case "application/x-datetime":
                        // A zero date anywhere in the text gives "", which setRangeText turns into
                        // a placeholder. A failed TryParse formats DateTime.MinValue.
                        if (value.IndexOf("0000-00-00") >= 0)
                        {
                            return "";
                        }
                        DateTime.TryParse(value, out dateValue);
                        value = dateValue.ToString("g", SdataCulture.instance.FormatLocalCulture);
                        break;
                    case "application/x-date":
                        if (value.IndexOf("0000-00-00") >= 0)
                        {
                            return "";
                        }
                        DateTime.TryParse(value, out dateValue);
                        value = dateValue.ToString("d", SdataCulture.instance.FormatLocalCulture);
                        break;
                    case "application/x-decimal":
                        decimal decimalValue = decimal.Parse(value);
                        // Scale defaults to 2 and is capped at 15. Scale 0 or below uses "N0",
                        // which groups digits with no decimals. Scale 3 gives "0.000", so 1234.5
                        // becomes "1234.500" without grouping.
                        int scale = Field.scale.GetValueOrDefault(2);
                        String format = "N0";
                        if (scale > 0)
                        {
                            if (scale > 15)
                            {
                                scale = 15;
                            }
                            format = "0." + "000000000000000".Substring(0, scale);
                        }
                        value = decimalValue.ToString(format, SdataCulture.instance.FormatLocalCulture);
                        break;
                    case "application/x-integer":
                        long intValue = long.Parse(value);
                        // Digits are grouped according to the local format culture, with no
                        // decimals.
                        value = intValue.ToString("N0", SdataCulture.instance.FormatLocalCulture);
                        break;
                    case "application/x-boolean":
                        // "false" or "0", in any case, gives false and anything else gives true;
                        // Boolean.ToString ignores the provider, so the text is "True" or "False".
                        if ("false".Equals(value.ToLower()) || "0".Equals(value.ToLower()))
                        {
                            value = false.ToString(SdataCulture.instance.FormatLocalCulture);
                        }
                        else
                        {
                            value = true.ToString(SdataCulture.instance.FormatLocalCulture);
                        }
                        break;
                    case "application/x-binary":
                        // Binary values always become "", which setRangeText writes as a
                        // placeholder or a single space.
                        value = "";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            return value;
        }
    }
}

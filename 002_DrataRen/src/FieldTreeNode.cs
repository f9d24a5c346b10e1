/*
 * Wraps a Windows Forms tree node around a page layout item. When the item has a field with a
 * non-empty code, the node stores a bind code and appends it to its text in parentheses. The bind
 * code is prefixed by the array field item's code and a dot when one is set.
 */
using NordeVan.Sdata;
using System;
using System.Windows.Forms;

namespace DrataRen
{
    public class FieldTreeNode : TreeNode
    {
        public SdataPageLayoutItem item { get; set; }
        public String titleParent { get; set; }
        public String bindCode { get; set; }
        public FieldTreeNode(String title) : base(title)
        {
        }

        public FieldTreeNode(String title, SdataPageLayoutItem item) : base(title)
        {
            this.item = item;
            if (this.item.Field != null && !String.IsNullOrEmpty(this.item.Field.code))
            {
                this.bindCode = this.item.Field.code;
                if (item.ArrayFieldItem != null)
                {
                    // For an array item code "lines" and a field code "qty", bindCode becomes
                    // "lines.qty" and the text reads "Title (lines.qty)".
                    bindCode = item.ArrayFieldItem.Code + "." + bindCode;
                }
            }

            if (this.item.Field != null && !String.IsNullOrEmpty(this.item.Field.code))
            {
                this.Text = title + " (" + this.bindCode + ")";
            }
        }
    }
}

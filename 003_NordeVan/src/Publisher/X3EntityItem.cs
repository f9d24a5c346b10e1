/*
 * Code and description pair; both properties stay null until set.
 */
using System;

namespace NordeVan.Publisher
{
    public class X3EntityItem
    {
        public X3EntityItem()
        {
        }

        public String code { get; set; }
        public String description{ get; set;}
    }
}

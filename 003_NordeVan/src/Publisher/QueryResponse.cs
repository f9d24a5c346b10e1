/*
 * Generic wrapper for returned items of type T. resources stays null until assigned.
 */
using System.Collections.Generic;

namespace NordeVan.Publisher
{
    public class QueryResponse<T>
    {
        public QueryResponse()
        {
        }

        public List<T> resources { get; set; }
    }
}

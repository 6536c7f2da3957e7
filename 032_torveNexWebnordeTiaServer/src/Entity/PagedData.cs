/*
 * Wraps one page of results: its items, the number of pages and the overall item count.
 */
using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Entity
{
    public class PagedData<T>
    {
        public List<T> DataList { get; set; }

        public int PageTotal { get; set; }

        public int Total { get; set; }

    }
}

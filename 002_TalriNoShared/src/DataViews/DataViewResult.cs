using System.Collections.Generic;

namespace TalriNo.Shared.DataViews
{
    public class DataViewResult<T>
    {
        /// <summary>
        /// Not initialised, so Data is null until the producer assigns it.
        /// </summary>
        public IEnumerable<T> Data { get; set; }
        public int TotalPages { get; set; }
        public int TotalCount { get; set; }
    }
}

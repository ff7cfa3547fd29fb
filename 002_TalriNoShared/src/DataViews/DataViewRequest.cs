/*
 * Holds paging, sorting and culture settings for a data view request, with defaults set in the
 * constructor.
 */
namespace TalriNo.Shared.DataViews
{
    public class DataViewRequest
    {
        public const int DefaultPageSize = 20;

        public DataViewRequest()
        {
            this.PageSize = DefaultPageSize;
            this.PageIndex = 1;
            // Every sorter in these data views maps "id" to its Id column.
            this.SortName = "id";
            this.SortAsc = true;
            this.Culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
        }

        public string Culture { get; set; }
        public string SortName { get; set; }
        public bool SortAsc { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}

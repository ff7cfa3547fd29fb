/*
 * Adds an optional filter of any type to the paging and sort settings.
 */
namespace TalriNo.Shared.DataViews
{
    public class DataViewRequestFilter<TFilter>: DataViewRequest
    {
        public TFilter? Filter { get; set; }
    }
}

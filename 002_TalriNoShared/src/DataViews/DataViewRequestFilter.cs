namespace TalriNo.Shared.DataViews
{
    /// <summary>
    /// A request that adds a typed filter. Filter may be null.
    /// </summary>
    public class DataViewRequestFilter<BaseFilter>: DataViewRequest
    {
        public BaseFilter? Filter { get; set; }
    }
}

namespace TalriNo.Shared.DataViews
{
    /// <summary>
    /// Row view for a checklist group, shaped like CheckListItemRow.
    /// </summary>
    public class CheckListGroupRow : BaseRow
    {
        public byte[]? ConcurrencyCheck { get; set; }
        public string? Name { get; set; }
        public string Order { get; set; } = "";
    }
}

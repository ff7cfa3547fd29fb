namespace TalriNo.Shared.DataViews
{
    /// <summary>
    /// Common part of every list row: the id of the object it shows.
    /// </summary>
    public class BaseRow
    {
        public int Id { get; set; }
    }
}

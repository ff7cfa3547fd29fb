using System.Collections.Generic;

namespace TalriNo.Shared.Filters
{
    /// <summary>
    /// Null lists mean no restriction; an empty Id list matches nothing in filters that apply it.
    /// </summary>
    public class BaseFilter
    {
        /// <summary>Id položek v tabulce</summary>
        public List<int>? Id { get; set; } = null;

        /// <summary>Id položek v tabulce, která se ignorují vystupu. Tj. cokoliv co je sem dáno, nebude zahrnuto ve filtrovaném výstupu</summary>
        public List<int>? IgnorId { get; set; } = null;
    }
}

/*
 * Computes checklist statistics from whatever item list an implementer exposes through
 * AllCheckListItems. A null list is treated as empty, and the weight and quantity settings are
 * read from the first item's CheckList.
 */
namespace TalriNo.Shared.Models
{
    public interface ICheckListStat
    {
        public List<CheckListItem>? AllCheckListItems { get; }
        public decimal CompletePercent()
        {
            int i_all = 0;
            int i_completed = 0;
            if (AllCheckListItems != null)
            {
                i_all += AllCheckListItems.Count;
                i_completed += AllCheckListItems.Where(x => x.Completed).Count();
            }
            if (i_all == 0) return 0;
            // Integer division truncates before conversion, e.g. 2 of 3 completed gives 200 / 3 =
            // 66, and an empty list returns 0.
            return i_completed * 100 / i_all;
        }
        public bool UseWeight()
        {
            if (TotalNumber() > 0) return AllCheckListItems.First().CheckList.UseWeight;
            return false;
        }
        public int TotalNumber()
        {
            return AllCheckListItems?.Count ?? 0;
        }
        public int CompletedNumber()
        {
            return AllCheckListItems?.Where(x => x.Completed).Count() ?? 0;
        }
        public int TotalWeight()
        {
            if (TotalNumber() > 0)
            {
                bool? useQuantity = AllCheckListItems?.First().CheckList.UseQuantity;
                if (useQuantity == true)
                {
                    // With quantities enabled, each item counts Weight times Quantity, with a null
                    // Quantity counted as 1; e.g. weight 200 and quantity 3 adds 600.
                    return AllCheckListItems?.Select(x => (x.Weight * (x.Quantity ?? 1))).Sum() ?? 0;
                }
            }
            return AllCheckListItems?.Select(x => x.Weight).Sum() ?? 0;
        }
        public int TotalWeightWithoutConsumability()
        {
            if (TotalNumber() > 0)
            {
                bool? useQuantity = AllCheckListItems?.First().CheckList.UseQuantity;
                if (useQuantity == true)
                {
                    // Keeps only items whose Consumability equals false, then sums the same way as
                    // TotalWeight.
                    return AllCheckListItems?.Where(x => x.Consumability == false).Select(x => (x.Weight * (x.Quantity ?? 1))).Sum() ?? 0;
                }
            }
            return AllCheckListItems?.Where(x => x.Consumability == false).Select(x => x.Weight).Sum() ?? 0;
        }
    }
}

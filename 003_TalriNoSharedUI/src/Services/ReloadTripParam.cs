namespace TalriNo.SharedUI.Services;

/// <summary>
/// 讀取行程時的參數
/// </summary>
public class ReloadTripParam
{    
    /// <summary>
    /// 重新讀取後，預設要開啟的是哪一頁
    /// </summary>
    public enmTripTabIndex? tripTabIndex { get; set; }
    /// <summary>
    /// 每日行程中，要切換至第幾日
    /// </summary>
    public int? SelectDayIndex { get; set; }
    /// <summary>
    /// 旅遊推薦中，特別指定某Poi
    /// </summary>
    public int? SelectedPoiId { get; set; }
}

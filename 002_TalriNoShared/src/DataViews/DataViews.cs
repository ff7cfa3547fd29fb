/*
 * Enumerates the columns each data view can sort by; the sort helpers convert request names into
 * these values.
 */
namespace TalriNo.Shared.DataViews
{
    public enum enmTripSortColumn
    {
        /// <summary>
        /// Id is zero in every enum here, so a default-valued column means Id, which matches the
        /// fallback arm of each sort switch.
        /// </summary>
        Id = 0x00,
        Name = 0x01,
        DateOfStart = 0x02

    }

    public enum enmPoiSortColumn
    {
        Id = 0x00,
        Title = 0x01,
        Order = 0x02

    }

    public enum enmDaySortColumn
    {
        Id = 0x00,
        Order = 0x01

    }

    public enum enmCheckListSortColumn
    {
        Id = 0x00,
        Name = 0x01,
        Order = 0x02

    }

    public enum enmCheckListGroupSortColumn
    {
        Id = 0x00,
        Name = 0x01,
        Order = 0x02

    }

    public enum enmCheckListItemSortColumn
    {
        Id = 0x00,
        Name = 0x01,
        Order = 0x02
    }

    public enum enmApplicationUserSortColumn
    {
        Id = 0x00,
        UserName = 0x01,
        NickName = 0x02,
        EmailConfirmed = 0x03,
        Email = 0x04,
    }

    public enum enmActionLogSortColumn
    {
        Id = 0x00,
        DateOfCreation = 0x01,
    }

    public enum enmPermissionToObjectSortColumn
    {
        Id = 0x00,
        PublicUserName = 0x01
    }

}

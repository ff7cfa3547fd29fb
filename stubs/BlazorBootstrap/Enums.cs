// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the enum values they use, plus a default where none of them is one.

namespace BlazorBootstrap;

/// <summary>Bootstrap colour of a <see cref="Button"/>.</summary>
public enum ButtonColor
{
    /// <summary>Plain <c>btn</c> without a colour class.</summary>
    None,
    Primary,
    Secondary,
}

/// <summary>Width of a <see cref="Modal"/> dialog.</summary>
public enum ModalSize
{
    Regular,
    Large,
    ExtraLarge,
}

/// <summary>Screen widths below which a <see cref="Modal"/> fills the screen.</summary>
public enum ModalFullscreen
{
    /// <summary>Never full screen.</summary>
    None,
    /// <summary>Full screen below the <c>sm</c> breakpoint.</summary>
    SmallDown,
}

/// <summary>Colour of a <see cref="Modal"/>'s header.</summary>
public enum ModalType
{
    /// <summary>The plain header.</summary>
    None,
    Info,
}

/// <summary>Icons of the <see cref="Pagination"/> links.</summary>
public enum IconName
{
    /// <summary>No icon: the link shows a text arrow.</summary>
    None,
    ChevronDoubleLeft,
    ChevronLeft,
    ChevronRight,
    ChevronDoubleRight,
}

/// <summary>Size of a <see cref="Pagination"/>.</summary>
public enum PaginationSize
{
    /// <summary>The regular size.</summary>
    None,
    Small,
}

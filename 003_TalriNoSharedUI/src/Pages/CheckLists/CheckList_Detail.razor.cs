/*
 * Shows one checklist as a Blazor page. It loads the list either from the offline store or from
 * the server into ICurrentCheckListService, then builds the page tree by hand from the service's
 * CheckList. The page has a header, a menu, statistics, one sortable item list per group and one
 * for items without a group. Menu actions open modal components that are always rendered and
 * captured by reference, or they call the service directly. Drag-and-drop events are turned back
 * into service moves by the list's group id. Online-status and reload events from services keep
 * the page in step, so they are subscribed on init and removed on dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.Shared.OfflineModels;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;
using BlazorBootstrap;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Resources;
using ConfirmDialog = BlazorBootstrap.ConfirmDialog;

namespace TalriNo.SharedUI.Pages.CheckLists;

/// <summary>
/// The int constraint means only numeric ids reach checklistId; the "offline" query value picks the
/// offline source in LoadCheckList.
/// </summary>
[Route("/checklists/{checklistId:int}")]
public class CheckList_Detail : JSComponentBase
{
    /// <summary>
    /// Shared state for the page: BuildRenderTree reads CheckList and edit rights from it on every
    /// render, and all edit, move, copy and delete actions go through it.
    /// </summary>
    [Inject] protected ICurrentCheckListService CurrentCheckListService { get; set; }
    [Inject] private iOfflineService OfflineService { get; set; }
        
    [Parameter]
    public int checklistId { get; set; }

    /// <summary>
    /// 1 asks for the stored offline copy; OnOnlineStatusChanged also rewrites it to 0 or 1 before
    /// reloading.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "offline")]
    public int offline { get; set; }

    /// <summary>
    /// Picks the back arrow in the header: 1 links to the owning trip, 2 links to the templates
    /// page, and 0 (the default before loading) shows none.
    /// </summary>
    int backList;
    private ConfirmDialog confirmDialog;
    
    /// <summary>
    /// The modal and picker references below are filled by the reference captures at the end of
    /// BuildRenderTree, which render outside the loaded/not-loaded branch, so the menu handlers can
    /// call ShowModal on them.
    /// </summary>
    private AddCheckListGroup addCheckListGroup { get; set; }
    /// <summary>
    /// Captured from whichever inline add form was rendered last; the group form and the ungrouped
    /// form both write to this one field.
    /// </summary>
    private AddCheckListItem addCheckListItem { get; set; }
    private CheckList_Edit checkListEdit { get; set; }
    private CheckListGroup_Edit checkListGroupEdit { get; set; }
    private CheckListItem_Edit checkListItemEdit { get; set; }
    private ImportCheckListItems importCheckListItems { get; set; }
    private SelectTrip selectTrip { get; set; }
    private SelectCheckListTemplate selectCheckListTemplate { get; set; }

    /// <summary>
    /// Set only on the offline load path and cleared at the start of every load;
    /// OnOnlineStatusChanged uses it to decide whether the page can stay open once the connection
    /// drops.
    /// </summary>
    private OfflineCheckList offlineCheckList;

    /// <summary>
    /// While CheckList is null only a LoadingBox is shown; otherwise the full layout is built.
    /// Sequence numbers are fixed per source location so the diff can match frames across renders,
    /// and the helper methods wrap their output in regions so they can restart numbering at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Page-local style for the bordered box drawn around each group and around the ungrouped
        // items.
        builder.AddMarkupContent(0, "<style>\r\n    .checklistgroup {\r\n    padding: 0.25rem 0.25rem;\r\n    border: 1px solid #cccccc;\r\n    border-radius: 0.375rem;\r\n    }\r\n</style>");

        var checkList = CurrentCheckListService.CheckList;
        if (checkList == null)
        {
            builder.OpenComponent<LoadingBox>(1);
            builder.AddComponentParameter(2, "start", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-md-8");

            // Header with back link, title and menu
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", " d-flex justify-content-between align-items-center  p-2");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex align-items-center");
            if (backList == 1)
            {
                // Example: for a trip whose Guid is G, this gives "trips/G?tab=" followed by the
                // integer of enmTripTabIndex.Other, and "&offline=1" is added when the offline
                // copy is loaded so the trip page opens in the same mode.
                var backUrl = "trips/" + checkList.Trip.Guid + "?tab=" + (int)enmTripTabIndex.Other;
                if (CurrentCheckListService.LoadedOfflineVersion.Value)
                {
                    backUrl += "&offline=1";
                }
                builder.OpenElement(13, "a");
                builder.AddAttribute(14, "href", backUrl);
                builder.AddAttribute(15, "class", "me-3 align-items-center");
                builder.AddMarkupContent(16, "<i class=\"fas fa-arrow-left\"></i>");
                builder.CloseElement();
            }
            if (backList == 2)
            {
                builder.AddMarkupContent(17, "<a href=\"checklists/templates\" class=\"me-3 align-items-center\"><i class=\"fas fa-arrow-left\"></i></a>");
            }
            // Offline badge, a wifi icon struck through, shown only when the trip service reports
            // a loaded offline version.
            if (CurrentTripService.LoadedOfflineVersion.HasValue && CurrentTripService.LoadedOfflineVersion.Value)
            {
                builder.AddMarkupContent(18, "<span class=\" fa-stack fa-1x\"><i class=\"fa-solid fa-wifi fa-stack-1x\"></i> <i class=\"fa-solid fa-ban fa-stack-2x text-secondary\"></i></span>");
            }
            builder.OpenElement(19, "div");
            builder.OpenElement(20, "h2");
            builder.AddAttribute(21, "class", "mb-0 mt-0");
            builder.AddContent(22, checkList.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ResponsiveMenu>(23);
            // Passed to the menu so it can hide entries marked RequiresEditPermission.
            builder.AddComponentParameter(24, "HasEditPermission", CurrentCheckListService.UserCanEditCheckList());
            builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(menu =>
            {
                // Local sequence numbers 0 to 5 are safe here because each helper call opens its
                // own region under the given number.
                RenderMenuItem(menu, 0, "fa-solid fa-folder-plus", UI.CheckList_AddGroup,
                    EventCallback.Factory.Create(this, this.AddCheckListGroup), true, true);
                RenderMenuItem(menu, 1, "fa-solid fa-edit", UI.CheckList_Edit,
                    EventCallback.Factory.Create(this, EditCheckList), true);
                RenderSeparator(menu, 2);
                RenderMenuItem(menu, 3, "fa-solid fa-trash", UI.CheckList_Delete,
                    EventCallback.Factory.Create(this, DeleteCheckList), true);
                RenderMenuItem(menu, 4, "fa-solid fa-folder-plus", UI.CheckList_Import,
                    EventCallback.Factory.Create(this, () => ImportCheckListItemsPrivate(null)), true);
                RenderMenuItem(menu, 5, "fa-solid fa-copy", UI.Checklist_Copy,
                    EventCallback.Factory.Create(this, CopyCheckList), true);
            }));
            // Keying by the checklist's BlazorKey ties the menu instance to that checklist, so a
            // different key makes the diff create a new menu instead of reusing the old one.
            builder.SetKey(checkList.BlazorKey);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<PlainText>(26);
            builder.AddComponentParameter(27, "text", checkList.Description);
            builder.CloseComponent();

            // Statistics appear only for checklists of type cltList that have at least one item;
            // an empty checklist of any type shows the warning instead.
            if (checkList.AllCheckListItems.Count > 0)
            {
                if (checkList.CheckListType == enmCheckListType.cltList)
                {
                    builder.OpenComponent<CheckListStatistics>(28);
                    builder.AddComponentParameter(29, "CheckListStat", checkList);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "alert alert-warning text-center mt-2");
                builder.AddAttribute(32, "role", "alert");
                builder.AddContent(33, UI.CheckList_NoItems);
                builder.CloseElement();
            }

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "container");

            // One bordered row per group, each with its own menu, optional statistics, sortable
            // item list and add-item control.
            foreach (var group in checkList.CheckListGroups)
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "row checklistgroup  mt-2");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "col");

                builder.OpenElement(40, "ul");
                builder.AddAttribute(41, "class", "nav nav-small justify-content-between align-items-center");
                builder.OpenElement(42, "h5");
                builder.AddAttribute(43, "class", "flex-grow-1 mb-0");
                builder.AddContent(44, group.Name);
                builder.CloseElement();

                // Unlike the main menu, only Copy here sets RequiresEditPermission, so the other
                // group entries use ResponsiveMenuItem's default for that parameter.
                builder.OpenComponent<ResponsiveMenu>(45);
                builder.AddComponentParameter(46, "HasEditPermission", CurrentCheckListService.UserCanEditCheckList());
                builder.AddComponentParameter(47, "ChildContent", (RenderFragment)(menu =>
                {
                    RenderMenuItem(menu, 0, "fa-solid fa-edit", UI.CheckList_EditGroup,
                        EventCallback.Factory.Create(this, () => EditCheckListGroup(group)));
                    RenderMenuItem(menu, 1, "fa-solid fa-arrow-up", UI.CheckList_MoveUp,
                        EventCallback.Factory.Create(this, () => MoveCheckListGroup(group, true)));
                    RenderMenuItem(menu, 2, "fa-solid fa-arrow-down", UI.CheckList_MoveDown,
                        EventCallback.Factory.Create(this, () => MoveCheckListGroup(group, false)));
                    RenderSeparator(menu, 3);
                    RenderMenuItem(menu, 4, "fa-solid fa-trash", UI.CheckList_DeleteGroup,
                        EventCallback.Factory.Create(this, () => DeleteCheckListGroup(group)));
                    RenderMenuItem(menu, 5, "fa-solid fa-copy", UI.ChecklistGroup_Copy,
                        EventCallback.Factory.Create(this, () => CopyCheckListGroup(group)), true);
                    RenderMenuItem(menu, 6, "fa-solid fa-folder-plus", UI.CheckList_Import,
                        EventCallback.Factory.Create(this, () => ImportCheckListItemsPrivate(group.Id)));
                }));
                // Keyed by the group's BlazorKey so each menu stays with its group when groups are
                // reordered by MoveCheckListGroup.
                builder.SetKey(group.BlazorKey);
                builder.CloseComponent();
                builder.CloseElement();

                if (checkList.CheckListType == enmCheckListType.cltList && group.CheckListItems.Count > 0)
                {
                    builder.OpenComponent<CheckListStatistics>(48);
                    builder.AddComponentParameter(49, "CheckListStat", group);
                    builder.AddComponentParameter(50, "IsRowView", true);
                    builder.CloseComponent();
                }

                // The group's Id becomes the list name, which the drag handlers parse back to find
                // the source and target lists.
                RenderSortableList(builder, 51, group.CheckListItems, group.Id);

                // Only the group whose Id equals addGroupItem shows the inline add form; every
                // other group shows the add link, and only to users with edit rights.
                if (addGroupItem.HasValue && addGroupItem.Value == group.Id)
                {
                    RenderAddCheckListItem(builder, 52, group.Id, AddCheckListItemGroupClose);
                }
                else if (CurrentCheckListService.UserCanEditCheckList())
                {
                    RenderAddItemLink(builder, 53, "nav nav-small justify-content-end align-items-center mb-1",
                        UI.CheckList_AddItemToGroup, group.Id);
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            // Items without a group
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "row checklistgroup mt-2 pt-3");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "col");

            // Group id 0 marks the list of ungrouped items; the drag handlers read 0 as "no
            // group".
            RenderSortableList(builder, 58, checkList.CheckListItems, 0);

            // The ungrouped form is switched by its own flag, so it can be open together with one
            // group's form.
            if (addItem)
            {
                RenderAddCheckListItem(builder, 59, null, AddCheckListItemClose);
            }
            else if (CurrentCheckListService.UserCanEditCheckList())
            {
                RenderAddItemLink(builder, 60, "nav nav-small justify-content-end align-items-center ",
                    UI.CheckList_AddItem, null);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Right-hand column, rendered empty with a grey background.
            builder.AddMarkupContent(61, "<div class=\"col-md-4\" style=\"background:#EFEFEF\"></div>");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenComponent<AddCheckListGroup>(62);
        builder.AddComponentReferenceCapture(63, value => addCheckListGroup = (AddCheckListGroup)value);
        builder.CloseComponent();

        builder.OpenComponent<CheckList_Edit>(64);
        builder.AddComponentReferenceCapture(65, value => checkListEdit = (CheckList_Edit)value);
        builder.CloseComponent();

        builder.OpenComponent<CheckListGroup_Edit>(66);
        builder.AddComponentReferenceCapture(67, value => checkListGroupEdit = (CheckListGroup_Edit)value);
        builder.CloseComponent();

        builder.OpenComponent<ImportCheckListItems>(68);
        builder.AddComponentReferenceCapture(69, value => importCheckListItems = (ImportCheckListItems)value);
        builder.CloseComponent();

        // The picker reports its choice through ReturnSelectedTrip, which performs the checklist
        // copy.
        builder.OpenComponent<SelectTrip>(70);
        builder.AddComponentParameter(71, "ReturnSelectedTrip",
            EventCallback.Factory.Create<int?>(this, ReturnSelectedTrip));
        builder.AddComponentReferenceCapture(72, value => selectTrip = (SelectTrip)value);
        builder.CloseComponent();

        // The picker reports its choice through OnReturnSelectedCheckListTemplate, which copies
        // the group stored in _copyingCheckListGroupId.
        builder.OpenComponent<SelectCheckListTemplate>(73);
        builder.AddComponentParameter(74, "ReturnSelectedCheckListTemplate",
            EventCallback.Factory.Create<int?>(this, OnReturnSelectedCheckListTemplate));
        builder.AddComponentReferenceCapture(75, value => selectCheckListTemplate = (SelectCheckListTemplate)value);
        builder.CloseComponent();

        builder.OpenComponent<ConfirmDialog>(76);
        builder.AddComponentReferenceCapture(77, value => confirmDialog = (ConfirmDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The optional flags are added only when given, so ResponsiveMenuItem keeps its own defaults
    /// for any flag left null.
    /// </summary>
    private static void RenderMenuItem(RenderTreeBuilder builder, int sequence, string icon, string text,
        EventCallback onClick, bool? requiresEditPermission = null, bool? showInMainMenu = null)
    {
        // The region gives the item its own sequence scope, so several calls in one fragment can
        // each reuse 0 to 5 without clashing.
        builder.OpenRegion(sequence);
        builder.OpenComponent<ResponsiveMenuItem>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.AddComponentParameter(2, "Text", text);
        builder.AddComponentParameter(3, "OnClick", onClick);
        if (requiresEditPermission.HasValue)
        {
            builder.AddComponentParameter(4, "RequiresEditPermission", requiresEditPermission.Value);
        }
        if (showInMainMenu.HasValue)
        {
            builder.AddComponentParameter(5, "ShowInMainMenu", showInMainMenu.Value);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void RenderSeparator(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ResponsiveMenuItem>(0);
        builder.AddComponentParameter(1, "IsSeparator", true);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// All lists share the Group name "ChecklistGroup", so items can be dragged between any group
    /// list and the ungrouped list; dragging starts only from elements that match the
    /// ".dragdropicon" selector.
    /// </summary>
    private void RenderSortableList(RenderTreeBuilder builder, int sequence, List<CheckListItem> items, int groupId)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SortableList<CheckListItem>>(0);
        builder.AddComponentParameter(1, "Data", items);
        builder.AddComponentParameter(2, "Group", "ChecklistGroup");
        // Stored as text and read back with int.Parse in OnCheckListItemSortChangeRemove, so it
        // must stay a plain integer string.
        builder.AddComponentParameter(3, "Name", groupId.ToString());
        builder.AddComponentParameter(4, "Handle", ".dragdropicon");
        // Within-list reorders carry the list's groupId in the closure; cross-list moves arrive
        // through OnRemove, which takes both list names from the event args.
        builder.AddComponentParameter(5, "OnUpdate",
            EventCallback.Factory.Create<SortableListEventArgs>(this, args => OnCheckListItemSortChangeUpdate(args, groupId)));
        builder.AddComponentParameter(6, "OnRemove",
            EventCallback.Factory.Create<SortableListEventArgs>(this, OnCheckListItemSortChangeRemove));
        builder.AddComponentParameter(7, "Class", "sortlist");
        builder.AddComponentParameter(8, "ItemTemplate", (RenderFragment<CheckListItem>)(item => itemBuilder =>
        {
            itemBuilder.OpenComponent<CheckListItem_Item>(0);
            itemBuilder.AddComponentParameter(1, "CheckListItem", item);
            itemBuilder.CloseComponent();
        }));
        // An empty list renders a single line break instead of items.
        builder.AddComponentParameter(9, "EmptyDataTemplate",
            (RenderFragment)(emptyBuilder => emptyBuilder.AddMarkupContent(0, "<br>")));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Inline add form; a null groupId adds to the ungrouped items, and onClose resets the flag
    /// that made the form appear.
    /// </summary>
    private void RenderAddCheckListItem(RenderTreeBuilder builder, int sequence, int? groupId, Func<Task> onClose)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<AddCheckListItem>(0);
        builder.AddComponentParameter(1, "GroupId", groupId);
        builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create(this, onClose));
        builder.AddComponentReferenceCapture(3, value => addCheckListItem = (AddCheckListItem)value);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderAddItemLink(RenderTreeBuilder builder, int sequence, string cssClass, string text, int? groupId)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "li");
        builder.AddAttribute(3, "class", "nav-item");
        builder.OpenElement(4, "a");
        builder.AddAttribute(5, "class", "nav-link");
        builder.AddAttribute(6, "type", "button");
        // Clicking sets addItem or addGroupItem, and the next render swaps this link for the
        // inline form.
        builder.AddAttribute(7, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => this.AddCheckListItem(groupId)));
        builder.AddMarkupContent(8, "<i class=\"fa-solid fa-plus\"></i> ");
        builder.AddContent(9, text);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
    
    /// <summary>
    /// The service is unloaded first so the load that follows starts from a clean state, and
    /// BuildRenderTree shows LoadingBox while CheckList is null. Subscriptions are made before
    /// loading so status changes during the load are not missed.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        CurrentCheckListService.UnloadCheckList();

        await base.OnInitializedAsync();

        clientService.OnlineStatusChanged += OnOnlineStatusChanged;
        CurrentCheckListService.CheckListReloaded += OnReloadCheckList;

        await LoadCheckList();
    }
    
    /// <summary>
    /// Removes the same two handlers added in OnInitializedAsync; without this the services would
    /// keep calling into a disposed page.
    /// </summary>
    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if(disposing){
            CurrentCheckListService.CheckListReloaded -= OnReloadCheckList;
            clientService.OnlineStatusChanged -= OnOnlineStatusChanged;
        }
    }

    /// <summary>
    /// Chooses the source in order: the offline copy when it is requested and the offline service
    /// is available, the server when online, and otherwise a redirect to /trips without a forced
    /// reload or history replacement.
    /// </summary>
    private async Task LoadCheckList()
    {
        // Cleared first, so after any online load the page no longer counts as having an offline
        // fallback.
        offlineCheckList = null;
        
        if (offline == 1 && OfflineService.IsOfflineServiceAvailable())
        {
            var checkList = await OfflineService.GetOfflineCheckListByServerIdAsync(checklistId);
            // The stored JSON becomes the service's current checklist; the record is then fetched
            // again to keep as offlineCheckList.
            await CurrentCheckListService.SetOfflineCheckList(checkList.CheckListJson);

            offlineCheckList = await OfflineService.GetOfflineCheckListByServerIdAsync(checklistId);
            
            // Offline copies always link back to a trip.
            backList = 1;
        }
        else if (clientService.IsOnline())
        {
            await CurrentCheckListService.SetCheckList(checklistId);

            // A checklist with a Trip belongs to that trip; one without a Trip is treated as a
            // template and links back to the templates page.
            if (CurrentCheckListService.CheckList.Trip != null)
            {
                backList = 1;
            }
            else
            {
                backList = 2;
            }
        }
        else
        {
            // Not available online and cant be loaded offline
            Navigation.NavigateTo("/trips",false,false);
        }
                    
    }

    /// <summary>
    /// Regaining the connection always reloads from the server. Losing it keeps the page only if an
    /// offline copy was loaded; otherwise it navigates to /trips.
    /// </summary>
    private async void OnOnlineStatusChanged()
    {
        if (clientService.IsOnline())
        {
            offline = 0;
            await LoadCheckList();
        }
        else
        {
            // We are loosing connection
            if (offlineCheckList == null)
            {
                Navigation.NavigateTo("/trips",false,false);
            }
            else
            {
                offline = 1;
                await LoadCheckList();
            }
        }
    }      
    /// <summary>
    /// The service has already changed its data, so only a re-render is needed to show it.
    /// </summary>
    private async void OnReloadCheckList(ReloadCheckListParam param)
    {        
        // Invoke a UI refresh
        StateHasChanged();
    }
    
    private async Task EditCheckList()
    {
        await checkListEdit.ShowModal();
    }
    
    /// <summary>
    /// Asks for confirmation, deletes through the service, and on success navigates back to the
    /// trip's Other tab for cltList checklists or to the templates page for any other type.
    /// </summary>
    private async Task DeleteCheckList()
    {
        var options = new ConfirmDialogOptions
        {
            YesButtonText = UI._Delete,
            NoButtonText = UI._Cancel,
            IsVerticallyCentered = true
        };

        var confirmation = await confirmDialog.ShowAsync(
            title: @"mazani checklist",
            message1: "chces smazat tento checklist",
            confirmDialogOptions: options);

        if (confirmation)
        {
            // The trip Guid is read before deleting, because navigation needs it after the
            // checklist is gone.
            string tripGuid = "";
            if (CurrentCheckListService.CheckList.CheckListType == enmCheckListType.cltList)
            {
                tripGuid = CurrentCheckListService.CheckList.Trip.Guid;
            }

            var result = await CurrentCheckListService.DeleteCheckList();
            if (result)
            {
                if (tripGuid == "")
                {
                    Navigation.NavigateTo("checklists/templates", false, false);
                }
                else
                {
                    Navigation.NavigateTo("trips/" + tripGuid + "?tab=" + (int)enmTripTabIndex.Other, false, false);
                }
            }                        
        }
    }
    
    private async Task AddCheckListGroup()
    {
        await addCheckListGroup.ShowModal();
    }
    
    private async Task EditCheckListGroup(CheckListGroup checkListGroup)
    {
        await checkListGroupEdit.ShowModal(checkListGroup);
    }
    
    /// <summary>
    /// up true moves the group one place toward the top, false toward the bottom; the service owns
    /// the ordering.
    /// </summary>
    private async Task MoveCheckListGroup(CheckListGroup checkListGroup, bool up)
    {
        await CurrentCheckListService.MoveCheckListGroup(checkListGroup, up);
    }
    
    /// <summary>
    /// Nothing happens unless the user confirms in the shared ConfirmDialog.
    /// </summary>
    private async Task DeleteCheckListGroup(CheckListGroup checkListGroup)
    {
        
        var options = new ConfirmDialogOptions
        {
            YesButtonText = UI._Delete,
            NoButtonText = UI._Cancel,
            IsVerticallyCentered = true
        };

        var confirmation = await confirmDialog.ShowAsync(
            title: @"mazani group",
            message1: $"chces smazat {checkListGroup.Name}",
            confirmDialogOptions: options);

        if (confirmation)
        {
            await CurrentCheckListService.DeleteCheckListGroup(checkListGroup);
        }

    }

    /// <summary>
    /// Holds the group to copy between opening the template picker and its callback, so it must be
    /// set before ShowModal.
    /// </summary>
    int _copyingCheckListGroupId;
    private async Task CopyCheckListGroup(CheckListGroup group)
    {
        _copyingCheckListGroupId = group.Id;
        // The group's own CheckListId is passed to the picker.
        await selectCheckListTemplate.ShowModal(group.CheckListId);
    }

    private async Task OnReturnSelectedCheckListTemplate(int? selectedChLTemplateId)
    {
        // Null or an id of 0 or less is taken as no choice, and nothing is copied.
        if (selectedChLTemplateId.HasValue && selectedChLTemplateId.Value > 0)
        {
            var result = await CurrentCheckListService.CopyCheckListGroup(_copyingCheckListGroupId,
                selectedChLTemplateId.Value);

            if (result)
            {
                NotificationService.AddNotification(enmNotificationType.Success, "Skupina byla zkopírována",
                    message: "Skupina byla zkopírována");
            }
        }
    }
    
    /// <summary>
    /// These two fields drive the inline add forms in BuildRenderTree; only one group form can be
    /// open at a time because addGroupItem holds a single id.
    /// </summary>
    private bool addItem;
    private int? addGroupItem;

    /// <summary>
    /// Opening a second group's form replaces the first, since addGroupItem is simply overwritten.
    /// </summary>
    private async Task AddCheckListItem(int? groupId)
    {
        if (groupId.HasValue)
        {
            addGroupItem = groupId.Value;
        }
        else
        {
            addItem = true;
        }
    }

    private async Task AddCheckListItemClose()
    {
        addItem = false;
    }
    
    private async Task AddCheckListItemGroupClose()
    {
        addGroupItem = null;
    }
    
    /// <summary>
    /// Confirms first, then deletes the item through the service.
    /// </summary>
    private async Task DeleteCheckListItem(CheckListItem item)
    {
        var options = new ConfirmDialogOptions
        {
            YesButtonText = UI._Delete,
            NoButtonText = UI._Cancel,
            IsVerticallyCentered = true
        };

        var confirmation = await confirmDialog.ShowAsync(
            title: @"mazani item",
            message1: $"chces smazat {item.Name}",
            confirmDialogOptions: options);

        if (confirmation)
        {
            await CurrentCheckListService.DeleteCheckListItem(item);
        }

    }
    
    
    /// <summary>
    /// Fires for reorders inside one list. Indices refer to the list before the move, so the item
    /// is taken at OldIndex from the same collection the list shows: CheckListItems for group 0, or
    /// the matching group's items otherwise.
    /// </summary>
    private async Task OnCheckListItemSortChangeUpdate(SortableListEventArgs args, int groupId)
    {
        if (groupId == 0)
        {
            // ordinary list
            var item = CurrentCheckListService.CheckList.CheckListItems[args.OldIndex];
            
            await CurrentCheckListService.MoveCheckListItem(item, args.NewIndex);                    
        }
        else
        {
            // group list
            var item = CurrentCheckListService.CheckList.CheckListGroups.Where(g=>g.Id == groupId).FirstOrDefault().CheckListItems[args.OldIndex];
            
            await CurrentCheckListService.MoveCheckListItem(item, args.NewIndex);                    
            
        }
    }
    
    /// <summary>
    /// Fires when an item leaves one list for another. Example: dragging the item at index 2 of
    /// group 7 to index 0 of the ungrouped list gives From "7" and To "0", so the item is the third
    /// item of group 7 and the call is MoveCheckListItem(item, 0, null).
    /// </summary>
    private async Task OnCheckListItemSortChangeRemove(SortableListEventArgs args)
    {
        int FromGroupId = int.Parse(args.FromListName);
        int? ToGroupId = int.Parse(args.ToListName);
        // The ungrouped list's name 0 is mapped to null, which the service receives as "no group".
        if (ToGroupId == 0)
        {
            ToGroupId = null;
        }
        
        if (FromGroupId == 0)
        {
            // ordinary list
            var item = CurrentCheckListService.CheckList.CheckListItems[args.OldIndex];
            
            await CurrentCheckListService.MoveCheckListItem(item, args.NewIndex, ToGroupId);                    
        }
        else
        {
            // group list
            var item = CurrentCheckListService.CheckList.CheckListGroups.Where(g=>g.Id == FromGroupId).FirstOrDefault().CheckListItems[args.OldIndex];
            
            await CurrentCheckListService.MoveCheckListItem(item, args.NewIndex, ToGroupId);                    
            
        }
    }

    /// <summary>
    /// A null id is used by the main menu; a group's menu passes that group's Id.
    /// </summary>
    private async Task ImportCheckListItemsPrivate(int? checkListGroupId)
    {
        await importCheckListItems.ShowModal(checkListGroupId);
    }

    private async Task CopyCheckList()
    {
        // The current TripId is handed to the trip picker, whose answer comes back through
        // ReturnSelectedTrip.
        await selectTrip.ShowModal(CurrentCheckListService.CheckList.TripId);
    }
    
    private async Task ReturnSelectedTrip(int? tripId)
    {
        // -1 from the picker is turned into null; a null answer also stays null, so both copy the
        // checklist with no trip.
        if (tripId.HasValue && tripId.Value == -1)
        {
            tripId = null;
        }
        
        // A notification is shown only when the service reports success; a failure produces no
        // message here.
        var result = await CurrentCheckListService.CopyCheckList(tripId);
        
        if (result)
        {
            NotificationService.AddNotification(enmNotificationType.Success, "Success",
                message: "success");
        }
    }
}

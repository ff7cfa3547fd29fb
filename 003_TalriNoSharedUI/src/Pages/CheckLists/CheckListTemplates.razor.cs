/*
 * Shows a paged table of checklist templates and lets the user open the dialog that creates a new
 * one. On initialization the page subscribes to online-status changes, reads the current user and,
 * when online, loads the first page. When offline with the offline service available, it navigates
 * to the offline control page instead. Each load asks the service for 30 templates of one page,
 * sorted by order ascending. The render tree then chooses between an error, a loader, an empty
 * notice and the table with pagination, based on the stored result, and switching back online
 * reloads the current page.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;
using System.Security.Claims;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.Shared.OfflineModels;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Layout;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.CheckLists
{

    /// <summary>
    /// Lists checklists of type cltTemplate, one server page at a time. Data is loaded only while
    /// the client is online and the user is authenticated. The page subscribes to online-status
    /// changes and must unsubscribe in Dispose.
    /// </summary>
    [Layout(typeof(SystemLayout))]
    [Route("/checklists/templates")]
    public class CheckListTemplates: BaseAPIComponent, IDisposable
    {
      

        #region services
        [Inject]
        iTalriNoService TalriNoService { get; set; }

    

        [Inject]
        iOfflineService OfflineService { get; set; }


        #endregion

        #region components
        /// <summary>
        /// Reference to the AddCheckList dialog rendered at the end of BuildRenderTree, filled when
        /// that component's reference is captured.
        /// </summary>
        private AddCheckList addCheckList { get; set; }
        #endregion

        #region properties

        private int filter_privatePublic { get; set; } = 0;

        private string message { get; set; } = "";

        /// <summary>
        /// Last page of results from the service, kept until a later load replaces it.
        /// </summary>
        private DataViewResult<CheckListRow> checkListTemplates = null;


        /// <summary>
        /// Page number sent as PageIndex, starting at 1; the Pagination control reports changes
        /// through OnPageChange.
        /// </summary>
        private int activePageNumber { get; set; } = 1;

        private List<OfflineTrip> offlineTrips { get; set; } = null;

        private ClaimsPrincipal user { get; set; } = null;

        #endregion

        #region lifecycle events

        protected override void OnInitialized()
        {            
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            clientService.OnlineStatusChanged += OnOnlineStatusChanged;

            // The user is stored so that LoadCheckListTemplatesOnline can check authentication
            // without asking the provider again.
            var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            user = authState.User;

            // Offline with an offline service, the user is sent to the offline control page.
            // Offline without one, nothing is loaded.
            if (clientService.IsOnline())
            {
                await LoadCheckListTemplatesOnline();
            }
            else if (OfflineService.IsOfflineServiceAvailable())
            {
                Navigation.NavigateTo_OfflineControlWithError();

            }
        }

        #endregion

        #region events

        public void Dispose()
        {
            clientService.OnlineStatusChanged -= OnOnlineStatusChanged;
        }

        /// <summary>
        /// Runs outside Blazor's own event handling, so it calls StateHasChanged itself after
        /// reloading.
        /// </summary>
        private async void OnOnlineStatusChanged()
        {
            if (clientService.IsOnline())
            {
                await LoadCheckListTemplatesOnline();
                StateHasChanged();

            }
            else
            {
                OfflineService.IsOfflineServiceAvailable();
            }
            
        }

        #endregion

        #region private helpers

        /// <summary>
        /// Stores the new page before loading, because the request reads activePageNumber; clicking
        /// page 3 sends PageIndex 3 with PageSize 30. As an EventCallback target bound to this
        /// component, it is followed by a re-render without an explicit StateHasChanged.
        /// </summary>
        private async Task OnPageChange(int newPageNumber)
        {
            activePageNumber = newPageNumber;
            await LoadCheckListTemplatesOnline();
        }

        /// <summary>
        /// Exceptions are caught and only their text is kept in message, which is shown while there
        /// is no list. checkListTemplates then keeps its previous value, which is null on the first load.
        /// </summary>
        private async Task LoadCheckListTemplatesOnline()
        {
            try
            {
                // Nothing is requested for a user who is not authenticated, so checkListTemplates
                // stays null and the loader keeps showing.
                if (user.Identity != null && user.Identity.IsAuthenticated)
                {
                    // The filter asks only for checklists of type cltTemplate.
                    DataViewRequestFilter<CheckListFilter> request = new DataViewRequestFilter<CheckListFilter>() { Filter = new CheckListFilter() { CheckListType = enmCheckListType.cltTemplate } };
                    request.PageIndex = activePageNumber;
                    request.PageSize = 30;
                    request.SortName = "order";
                    request.SortAsc = true;
                    checkListTemplates = await TalriNoService.GetCheckLists(request);
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
        }

        #endregion

        #region button handlers

        /// <summary>
        /// ShowModal(null) makes the dialog create a template rather than a trip checklist.
        /// </summary>
        private async Task AddCheckList()
        {
            await addCheckList.ShowModal(null);
        }

        #endregion

        #region rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The header with its add button renders in every state, online or not.
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "nav nav-small justify-content-between align-items-center mb-1");
            builder.AddMarkupContent(2, "<h1>Šablony checklistů</h1>");
            builder.OpenElement(3, "li");
            builder.AddAttribute(4, "class", "nav-item justify-content-end");
            builder.OpenElement(5, "a");
            builder.AddAttribute(6, "class", "nav-link");
            builder.AddAttribute(7, "type", "button");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCheckList));
            builder.AddMarkupContent(9, "<i class=\"fa-solid fa-list-check\"></i> Pridat sablonu");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // When offline, the whole list area is skipped, and only the header and the dialog
            // render.
            if (clientService.IsOnline())
            {
                // Null means no response has been stored yet. That covers the first load, an
                // unauthenticated user and a failed request. A failed request shows its message,
                // the others the loader, instead of the table.
                if (checkListTemplates == null || checkListTemplates.Data == null)
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        builder.OpenElement(41, "div");
                        builder.AddAttribute(42, "class", "alert alert-danger");
                        builder.AddContent(43, message);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenComponent<LoadingBox>(10);
                        builder.AddAttribute(11, "start", true);
                        builder.CloseComponent();
                    }
                }
                else if (!checkListTemplates.Data.Any())
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "alert alert-info ");
                    builder.AddAttribute(14, "role", "alert");
                    builder.AddMarkupContent(15, "<p>Zatím neexistuje žádná šablona checklistu. </p>");
                    builder.OpenElement(16, "a");
                    builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCheckList));
                    builder.AddAttribute(18, "class", "btn btn-primary ");
                    builder.AddMarkupContent(19, "Vytvořte první šablonu");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(20, "table");
                    builder.AddAttribute(21, "class", "table table-striped table-hover");
                    builder.AddMarkupContent(22, "<thead><tr><th scope=\"col\">Název Šablony</th><th scope=\"col\">Popis</th></tr></thead>");
                    builder.OpenElement(23, "tbody");
                    // Each row links its name to checklists/{Id}, and the second cell is rendered
                    // empty.
                    foreach (CheckListRow row in checkListTemplates.Data)
                    {
                        builder.OpenElement(24, "tr");
                        builder.OpenElement(25, "td");
                        builder.OpenElement(26, "a");
                        builder.AddAttribute(27, "href", "checklists/" + row.Id.ToString());
                        builder.AddContent(28, row.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(29, "<td></td>");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();

                    // TotalPages comes from the service result and the active page from
                    // activePageNumber, so the control shows the last page that was requested.
                    builder.OpenComponent<Pagination>(30);
                    builder.AddAttribute(31, "ActivePageNumber", activePageNumber);
                    builder.AddAttribute(32, "TotalPages", checkListTemplates.TotalPages);
                    builder.AddAttribute(33, "PageChanged", EventCallback.Factory.Create<int>(this, OnPageChange));
                    builder.AddAttribute(34, "FirstLinkIcon", IconName.ChevronDoubleLeft);
                    builder.AddAttribute(35, "PreviousLinkIcon", IconName.ChevronLeft);
                    builder.AddAttribute(36, "NextLinkIcon", IconName.ChevronRight);
                    builder.AddAttribute(37, "LastLinkIcon", IconName.ChevronDoubleRight);
                    builder.AddAttribute(38, "Size", PaginationSize.Small);
                    builder.CloseComponent();
                }
            }

            // Rendered in every state so that both add buttons can open it; its reference is
            // captured into addCheckList.
            builder.OpenComponent<AddCheckList>(39);
            builder.AddComponentReferenceCapture(40, value => addCheckList = (AddCheckList)value);
            builder.CloseComponent();
        }

        #endregion
    }
}

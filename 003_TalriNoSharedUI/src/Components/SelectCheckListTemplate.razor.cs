/*
 * Lets the user pick a checklist template from a modal list. ShowModal clears the text filter,
 * stores the type limit and the index to exclude, and sets the starting selection. It loads the
 * list before it opens the modal. OnFiltering reloads the list with new text and the same stored
 * limit and exclusion. SelCheckListTemplate closes the modal and passes the selected value to the
 * parent through ReturnSelectedCheckListTemplate.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;
using TalriNo.Shared;
using BlazorBootstrap;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;
using Newtonsoft.Json;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Components
{
    public partial class SelectCheckListTemplate : ComponentBase
    {

        [Inject] private iTalriNoService TalriNoService { get; set; }

        Modal modal = default!;
        private DataViewResult<CheckListRow> chltemplates;



        private string filterName { get; set; } = "";

        /// <summary>
        /// Value handed back to the parent; ShowModal sets it to 0 or -1 depending on the skip
        /// index it receives.
        /// </summary>
        private int? selChlTemplate { get; set; }
        private int? _skipCheckListIndex { get; set; }
        private enmCheckListType? _onlyType { get; set; }

        [Parameter]
        public EventCallback<int?> ReturnSelectedCheckListTemplate { get; set; }

        public async Task ShowModal(int? skipCheckListTemplateIndex, enmCheckListType? onlyType = null)
        {

            filterName = "";
            _onlyType = onlyType;
            _skipCheckListIndex = skipCheckListTemplateIndex;

            // A skip index of -1 starts the selection at 0, and any other value, including null,
            // starts it at -1; for example ShowModal(7) gives -1 and ShowModal(-1) gives 0.
            if ((skipCheckListTemplateIndex != null) && (skipCheckListTemplateIndex == -1))
            {
                selChlTemplate = 0;
            }
            else
            {
                selChlTemplate = -1;
            }

            await LoadCheckListTemplatesOnline();
            await modal!.ShowAsync();
        }

        private async Task OnFiltering(string value)
        {
            filterName = value;
            await LoadCheckListTemplatesOnline();
        }

        private async Task LoadCheckListTemplatesOnline()
        {

            // Parametry dotazu
            DataViewRequestFilter<CheckListFilter> request = new DataViewRequestFilter<CheckListFilter>();


            // Filtrovací
            CheckListFilter filter = new CheckListFilter();

            if (_onlyType != null)
            {
                filter.CheckListType = _onlyType;
            }
            // Any non-null skip index becomes the single ignored id, so a skip index of -1 is also
            // sent as an ignored id.
            if (_skipCheckListIndex != null)
            {
                filter.IgnorId = new List<int>();
                filter.IgnorId.Add(_skipCheckListIndex.Value);
            }

            filter.Fulltext = filterName;
            request.Filter = filter;


            //Stránka
            request.PageIndex = 1;
            // Only the first page is fetched: at most 20 rows, sorted by name in ascending order,
            // so further matches are not loaded.
            request.PageSize = 20;

            // Sort
            request.SortName = "name";
            request.SortAsc = true;



            chltemplates = await TalriNoService.GetCheckLists(request);


        }


        public async Task SelCheckListTemplate()
        {
            await HideModal();
            await ReturnSelectedCheckListTemplate.InvokeAsync(selChlTemplate);

        }

        private async Task HideModal()
        {
            await modal!.HideAsync();
        }

        private async Task Cancel()
        {
            await HideModal();
        }



    }
}

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.CheckLists
{
    /// <summary>
    /// Imports the items of a template, picked in SelectCheckListTemplate, into the open checklist
    /// (CheckList_Detail's menu) or into one of its groups.
    /// </summary>
    public partial class ImportCheckListItems : ComponentBase
    {
        [Inject] ICurrentCheckListService CurrentCheckListService { get; set; }

        private SelectCheckListTemplate selectCheckListTemplate;

        /// <summary>
        /// Holds the group chosen in ShowModal while the picker is open; null imports into the
        /// checklist itself.
        /// </summary>
        private int? _checkListGroupId;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SelectCheckListTemplate>(0);
            builder.AddComponentParameter(1, "ReturnSelectedCheckListTemplate", EventCallback.Factory.Create<int?>(this, Import));
            builder.AddComponentReferenceCapture(2, value => selectCheckListTemplate = (SelectCheckListTemplate)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Offers every template but the open checklist itself.
        /// </summary>
        public async Task ShowModal(int? checkListGroupId)
        {
            _checkListGroupId = checkListGroupId;
            await selectCheckListTemplate.ShowModal(CurrentCheckListService.CheckList.Id, enmCheckListType.cltTemplate);
        }

        /// <summary>
        /// Zero, negative or no id means nothing was picked, so nothing is imported.
        /// </summary>
        private async Task Import(int? sourceCheckListId)
        {
            if (sourceCheckListId.HasValue && sourceCheckListId.Value > 0)
            {
                await CurrentCheckListService.ImportCheckListItems(new ImportCheckListItemsDto
                {
                    CheckListId = CurrentCheckListService.CheckList.Id,
                    CheckListGroupId = _checkListGroupId,
                    SourceCheckListId = sourceCheckListId.Value
                });
            }
        }
    }
}

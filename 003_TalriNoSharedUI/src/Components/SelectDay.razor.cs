/*
 * Lets the user pick one day of a trip in a modal and returns it through ReturnSelectedDay.
 * ShowModal stores the trip and sets the starting selection. SelDay closes the modal, then returns
 * null for -1 or the day at the selected position.
 */
using Microsoft.AspNetCore.Components;
using BlazorBootstrap;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Resources;
using TalriNo.Shared;



namespace TalriNo.SharedUI.Components
{
    public partial class SelectDay : ComponentBase
    {

        Modal modal = default!;

        private Trip currentTrip { get; set; }
        private int? selDay { get; set; }
        private int? _skipDayIndex { get; set; }

        [Parameter]
        public EventCallback<Day?> ReturnSelectedDay { get; set; }

        public async Task ShowModal(Trip trip, int? skipDayIndex)
        {
            currentTrip = trip;
            _skipDayIndex = skipDayIndex;

            // A skip index of -1 starts the selection at 0, the first day; any other value,
            // including null, starts it at -1, which SelDay returns as null.
            if ((skipDayIndex != null) && (skipDayIndex == -1))
            {
                selDay = 0;
            }
            else
            {
                selDay = -1;
            }
            

            await modal!.ShowAsync();
        }


        public async Task SelDay()
        {

            await HideModal();


            if (selDay == -1)
            {
                await ReturnSelectedDay.InvokeAsync(null);
            }
            else
            {
                // selDay is a zero-based position in Days, so a value of 2 returns the third day.
                await ReturnSelectedDay.InvokeAsync(currentTrip.Days![selDay.Value]);
            }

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

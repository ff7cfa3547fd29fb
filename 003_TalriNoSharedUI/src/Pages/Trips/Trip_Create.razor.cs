/*
 * Lets a signed-in user fill in and submit a new trip. On initialization the page reads the
 * authentication state and puts the current user's id on the insert model. On submit it runs
 * client-side validation and sends the model through the injected service. It then either
 * navigates to the created trip or shows the returned validation errors as one error notification
 * group, and keeps the text of any exception thrown during submission in the message field.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips
{
    [Authorize]
    [Route("/trips/create")]
    public partial class Trip_Create : BaseAPIComponent
    {
        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        private iTalriNoService TalriNoService { get; set; }

        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; }

        /// <summary>
        /// Defaults shown when the form opens: start date is today's local date, length is 1 day,
        /// routing defaults to airplane and new POIs are routed.
        /// </summary>
        private TripInsert newTrip = new TripInsert()
        {
            Name = "",
            Description = "",
            DateOfStart = DateOnly.FromDateTime(DateTime.Now),
            NumberOfDays = 1,
            DefaultRoutingTransportType = Shared.Models.enmPoiRouteTransportType.airplane,
            RouteNewlyAddedPois = true
        };

        private string message = "";
        private List<ValidationMessage>? validationList;

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override async Task OnInitializedAsync()
        {
            var c = await authStateProvider.GetAuthenticationStateAsync();
            // The owner id is set once, before any submit, so the inserted trip is attributed to
            // the authenticated user.
            newTrip.ApplicationUserId = c.User.GetUserId();
        }
        private async Task CreateNewTrip()
        {
            try
            {
                var validationResult = newTrip.ClientValidate();
                // Any client-side error stops the method before the service is called, so an
                // invalid trip is never sent.
                if (validationResult.Count > 0)
                {
                    var validationGroup = new NotificationGroup("Errors", enmNotificationType.Error, validationResult.Cast<INotification>().ToList());
                    NotificationService.AddNotificationGroup(validationGroup);
                    return;
                }

                var saveResult = await TalriNoService.TripInsertAsync(newTrip);
                // A non-null returned object signals a successful insert; otherwise the server's
                // validation results are shown and the form stays open for correction.
                if (saveResult.Object !=null)
                {
                    // The relative path is resolved against the app's base URI, leading to the new
                    // trip's page by its Guid.
                    NavigationManager.NavigateTo($"trips/{saveResult.Object.Guid}");
                    return;
                }
                else
                {
                    var validationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
                    NotificationService.AddNotificationGroup(validationGroup);
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
        }

    }
}

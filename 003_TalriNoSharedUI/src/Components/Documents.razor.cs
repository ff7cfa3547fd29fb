/*
 * Lists the documents of the current trip and handles adding, deleting, downloading and inline
 * editing. Each action gets the trip through objectWithDocumentBinder, which throws when no trip
 * is loaded. Downloads take one of two paths. Online, the file is streamed from the service and
 * then handed to a JavaScript download in the browser or saved through clientService elsewhere.
 * Offline, a stored copy is saved, but only outside the browser. documentEditId marks which
 * document shows its editor, and 0 means none.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Shared.OfflineModels;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components
{
    public partial class Documents : JSComponentBaseWithService
    {
        private CollapsibleSection collapsibleSection;
        [Inject]
        IJSRuntime JS { get; set; }
        [Inject]
        iClientService ClientService { get; set; }
        [Inject]
        iOfflineService OfflineService { get; set; }

        /// <summary>
        /// This is set by SetEdit and reset to 0 by CancelEditPrivate.
        /// </summary>
        int documentEditId { get; set; }

        private ConfirmDialog confirmDialog;

        private IObjectWithDocumentBinder objectWithDocumentBinder
        {
            get
            {
                  // The current trip serves as the document binder; every method that needs a trip
                  // id fails with this exception when no trip is set.
                  return CurrentTripService.Trip ?? throw new Exception("CurrentTripService not seted.");
            }
        }


        UploadDocument? uploadDocument { get; set; }

        private async Task AddDocument()
        {
            await uploadDocument.ShowModal(objectWithDocumentBinder);
            // The section is expanded only after ShowModal returns.
            collapsibleSection.Expand();
        }

        private async Task UploadDocument(DocumentInsert di)
        {
            // The modal closes only when the upload reports true; on false it stays open with the
            // entered data.
            if (await CurrentTripService.UploadDocument(di))
                await uploadDocument.HideModal();
        }

        private async Task DeleteDocument(Document document)
        {

            var q = new ConfirmDialogOptions()
            {
                YesButtonText = Resources.UI._Delete,
                NoButtonText = Resources.UI._Cancel,
                IsVerticallyCentered = true
            };
            var answer = await confirmDialog.ShowAsync(
                title: Resources.UI.Document_ConfirmDelete_Title,
                message1: string.Format(Resources.UI.Document_ConfirmDelete_Message, document.FileName),
                confirmDialogOptions: q);

            // The delete request runs only on a Yes answer. It identifies the file by its FileGuid
            // together with the trip id.
            if (answer == true)
                 await CurrentTripService.DeleteDocument(new DocumentDelete { FileGuid = document.FileGuid,TripId= objectWithDocumentBinder.Trip.Id });


        }

        private async Task DownloadFile(Document document)
        {
            if (ClientService.IsOnline())
            {
                // The using declaration disposes the download stream when the method ends, after
                // the JavaScript or save call completes.
                using var downloadStream = await TalriNoService.DocumentAsync(document.FileGuid, objectWithDocumentBinder.Trip.Id);

                if (OperatingSystem.IsBrowser())
                {

                    // In the browser the stream is wrapped in a DotNetStreamReference so the
                    // JavaScript function downloadFileFromStream can read it together with the
                    // file name.
                    using var streamRef = new DotNetStreamReference(stream: downloadStream);

                    await JS.InvokeVoidAsync("downloadFileFromStream",
                       document.FileName, streamRef);
                }
                else
                {
                    await clientService.SaveFileAsync(document.FileName, downloadStream);

                }
            }
            else
            {
                // Offline, nothing happens in the browser, when the offline service is
                // unavailable, or when no stored copy matches the FileGuid.
                if (OfflineService.IsOfflineServiceAvailable())
                {
                    if (!OperatingSystem.IsBrowser())
                    {
                        OfflineDocument doc = await OfflineService.GetOfflineDocumentByGuidAsync(document.FileGuid);
                        if (doc != null)
                            await clientService.SaveFileAsync(document.FileName, doc.Data);

                    }
                }
            }
        }

        private void SetEdit(int id)
        {
            documentEditId = id;
        }

        private void CancelEditPrivate()
        {
            documentEditId = 0;
        }


    }
}

using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Components;

public class UploadDocument:BaseAPIComponent
{
    private Modal modal = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Fullscreen", ModalFullscreen.SmallDown);
        builder.AddAttribute(3, "BodyTemplate", new RenderFragment(body =>
        {
            // Returning early renders only the loading box, so the file input is absent until the
            // upload finishes.
            if (isUploading)
            {
                body.OpenElement(4, "div");
                body.AddAttribute(5, "class", "loading-box");
                body.OpenElement(6, "p");
                body.AddContent(7, UI.UploadDocument_Uploading);
                body.CloseElement();
                body.CloseElement();
                return;
            }
            body.OpenElement(8, "div");
            body.AddAttribute(9, "class", "card mb-3");
            body.OpenElement(10, "div");
            body.AddAttribute(11, "class", "row g-0");
            body.OpenElement(12, "div");
            body.AddAttribute(13, "class", "col");
            body.OpenComponent<InputFile>(14);
            body.AddComponentParameter(15, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, Upload));
            body.AddComponentParameter(16, "class", "form-control");
            body.AddComponentParameter(17, "MaxFileSize", "10485760");
            body.CloseComponent();
            body.CloseElement();
            body.CloseElement();
            body.CloseElement();
        }));
        builder.AddComponentReferenceCapture(18, value => modal = (Modal)value);
        builder.CloseComponent();
    }

    private IObjectWithDocumentBinder objectWithDocumentBinder { get; set; } = default!;
    [Parameter]
    public EventCallback<DocumentInsert> InsertDocument { get; set; }

    private DocumentInsert? di { get; set; }

    private Trip? _trip { get; set; }
    private Poi? _poi { get; set; }
    private string title = UI.UploadDocument_Title;
    private string? url { get; set; }

    /// <summary>
    /// 10485760 bytes is 10 MiB. It caps the stream opened in Upload, and the same figure is given
    /// to InputFile as MaxFileSize.
    /// </summary>
    private int maxFileSize = 10485760;

    public async Task ShowModal(IObjectWithDocumentBinder _objectWithDocumentBinder)
    {
        objectWithDocumentBinder = _objectWithDocumentBinder;

        di = new DocumentInsert()
        {
            TripId = objectWithDocumentBinder.Trip.Id
        };

        await modal.ShowAsync();
    }

    public async Task HideModal()
    {
        await modal.HideAsync();
    }

    private bool isUploading = false;
    
    private async Task Upload(InputFileChangeEventArgs e)
    {
        // This is set before the first await, so the render Blazor performs when the handler
        // yields shows the loading box.
        isUploading = true;
        try
        {
            if (e.File != null)
            {
                byte[] fileBytes;
                using (var fileStream = e.File.OpenReadStream(maxFileSize))
                {
                    // The buffer is sized from the reported file size, and ReadExactlyAsync either
                    // fills it completely or throws into the catch below.
                    fileBytes = new byte[e.File.Size];
                    await fileStream.ReadExactlyAsync(fileBytes);
                }

                di.Data = fileBytes;
                di.FileName = e.File.Name;
                di.ContentType = e.File.ContentType;
                // Order is the index the new document will take: with 3 documents already bound it
                // becomes 3, and with no binder yet it is 0.
                if (objectWithDocumentBinder.DocumentBinder == null)
                {
                    di.Order = 0;
                }
                else
                {
                    di.Order = objectWithDocumentBinder.DocumentBinder.Documents.Count;
                }

                await InsertDocument.InvokeAsync(di);
            }
        }
        catch (Exception ex)
        {
            // A file over the limit or a failed insert is reported, and the file input comes back.
            NotificationService.AddNotification(enmNotificationType.Error, UI.UploadDocument_Title, ex.Message);
        }
        finally
        {
            // Resetting here means neither a thrown error nor an empty selection leaves the body
            // stuck on the loading box.
            isUploading = false;
        }
    }

}

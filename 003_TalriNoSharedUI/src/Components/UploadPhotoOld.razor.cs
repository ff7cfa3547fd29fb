/*
 * Shows a modal dialog in which the user queues image files by picking, dropping or pasting them,
 * previews them in a table, and then hands each one to the parent through the InsertPhoto callback
 * as a PhotoInsert tied to either a trip or a poi. ShowModal sets the target and the shared pi
 * template, opens the modal, and starts the browser-side drop zone script with a .NET reference so
 * the script can call OnPaste. Hiding the modal tears that script down and empties the queue.
 * AddFilesToQueue and OnPaste append FileUploadProgress entries whose FileId runs 0..Count-1, and
 * RemoveFromQueue renumbers the entries to keep it so. UploadFileQueue sends every entry not yet
 * uploaded, newest id first, with an order offset from the current gallery size.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Components
{
    /// <summary>
    /// Implements IAsyncDisposable only to release the DotNetObjectReference handed to script; the
    /// component's visible state lives in the private fields below and is reset whenever the modal
    /// hides.
    /// </summary>
    public class UploadPhotoOld : BaseAPIComponent, IAsyncDisposable
    {
        /// <summary>
        /// Receives every photo to store; the component itself persists nothing and relies on the
        /// parent handler to save each PhotoInsert.
        /// </summary>
        [Parameter] public EventCallback<PhotoInsert> InsertPhoto { get; set; }
        /// <summary>
        /// Created once in OnInitializedAsync, passed to the drop zone script on each ShowModal,
        /// and disposed in DisposeAsyncCore.
        /// </summary>
        private DotNetObjectReference<UploadPhotoOld> objRef;

        /// <summary>
        /// Template set by ShowModal holding only TripId or PoiId; the queue path copies these ids
        /// into a new PhotoInsert per file, while Upload and UploadFromUrl fill in and send this
        /// same instance.
        /// </summary>
        private PhotoInsert pi { get; set; }
        private Trip _trip { get; set; }
        private Poi _poi { get; set; }

        /// <summary>
        /// Whichever of the trip or poi was last passed to ShowModal; its gallery's photo count is
        /// the base for each new photo's Order.
        /// </summary>
        private IObjectWithPhotoGallery objectWithPhotoGallery { get; set; }

        private Modal modal = default!;
        private LoadingBox loadingBox = default!;
        private string title = UI.UploadPhoto_Title;

        /// <summary>
        /// Byte limit passed to OpenReadStream; a larger file makes the read throw rather than be
        /// cut short.
        /// </summary>
        private int maxFileSize = 50000000;


        /// <summary>
        /// Upper bound for one pick or drop; a selection above it is ignored as a whole, not
        /// trimmed.
        /// </summary>
        private int maxAllowedFiles = 100;
        private string ErrorMessage = string.Empty;
        private string dropClass = string.Empty;
        private string url { get; set; }

        /// <summary>
        /// Pending and sent files; every method that adds or removes entries keeps FileId equal to
        /// positions 0..Count-1.
        /// </summary>
        private List<FileUploadProgress> filesQueue = new();
        /// <summary>
        /// True while UploadFileQueue runs; on the next render it disables both the file input and
        /// the upload button.
        /// </summary>
        private bool isUploading;
        private ElementReference dropZone;
        private string imageSrc;

        private const string DropZoneStyles = @"<style>
    body {
    }

    .dropzone {
        position: relative;
        overflow: hidden;
        border: 2px dotted rgba(0,0,0,.2);
        background-color: rgba(0,0,0,.09);
        margin-bottom: 20px;
        border-radius: 5px;
    }

        .dropzone.dropzone-active {
            background-color: #999;
        }

        .dropzone label {
            position: absolute;
            top: 50%;
            left: 50%;
            transform: translate(-50%, -50%);
            text-align: center;
            width:100%;
        }

    .fileProgress {
        vertical-align: middle !important;
    }

    .text-icon-light {
        color: #e9ecef;
    }
</style> 

";

        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames across renders;
        /// the body and footer are passed as RenderFragments that reread the fields each time the
        /// modal re-renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, DropZoneStyles);
            builder.OpenComponent<Modal>(1);
            builder.AddComponentParameter(2, "Title", title);
            builder.AddComponentParameter(3, "Size", ModalSize.Regular);
            builder.AddComponentParameter(4, "OnHiding", EventCallback.Factory.Create(this, OnModalHidingAsync));
            builder.AddComponentParameter(5, "BodyTemplate", (RenderFragment)RenderBody);
            builder.AddComponentParameter(6, "FooterTemplate", (RenderFragment)RenderFooter);
            // Capturing the reference is what lets ShowModal and HideModal drive the modal, so
            // both need a completed first render.
            builder.AddComponentReferenceCapture(7, value => modal = (Modal)value);
            builder.CloseComponent();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LoadingBox>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)RenderDropZone);
            builder.AddComponentReferenceCapture(2, value => loadingBox = (LoadingBox)value);
            builder.CloseComponent();
        }

        private void RenderDropZone(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // dropClass adds the highlight while a drag is over the input; HandleDragEnter sets
            // it, and HandleDragLeave or a drop clears it.
            builder.AddAttribute(1, "class", "dropzone " + dropClass);
            builder.AddElementReferenceCapture(2, value => dropZone = value);
            builder.OpenElement(3, "label");
            builder.AddContent(4, (MarkupString)UI.UploadPhoto_Info);
            builder.CloseElement();
            builder.OpenComponent<InputFile>(5);
            // InputFile passes unmatched parameters such as ondragenter, disabled and style
            // through to its input element, so the drag handlers and styling land on the real
            // input.
            builder.AddComponentParameter(6, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, AddFilesToQueue));
            builder.AddComponentParameter(7, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragEnter));
            builder.AddComponentParameter(8, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragLeave));
            builder.AddComponentParameter(9, "disabled", isUploading);
            // The negative offset pulls the full-width input up over the label area so drops on
            // the visible zone reach it.
            builder.AddComponentParameter(10, "style", "width:100%;height:150px;position:relative;top:-36px;margin-bottom:-40px;");
            builder.AddComponentParameter(11, "multiple", true);
            builder.CloseComponent();
            builder.CloseElement();

            if (filesQueue.Count > 0)
            {
                builder.OpenElement(12, "table");
                builder.AddAttribute(13, "class", "table table-sm");
                builder.OpenElement(14, "thead");
                builder.OpenElement(15, "tr");
                builder.AddMarkupContent(16, "<th></th>");
                builder.OpenElement(17, "th");
                builder.AddContent(18, UI.UploadPhoto_FileName);
                builder.CloseElement();
                builder.AddMarkupContent(19, "<th></th>");
                builder.OpenElement(20, "th");
                builder.AddAttribute(21, "class", "text-end");
                builder.AddAttribute(22, "style", "width:80px;");
                builder.AddContent(23, UI.UploadPhoto_FileSize);
                builder.CloseElement();
                builder.AddMarkupContent(24, "<th></th>");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(25, "tbody");
                // Newest entries come first; each row reuses sequence numbers 26 to 46, which
                // works because every iteration opens the same element structure.
                foreach (var file in filesQueue.OrderByDescending(x => x.FileId))
                {
                    // Example: a 2,560,000 byte file gives 2,560,000 / 1024 = 2500, which the
                    // format below shows as "2,500".
                    double sizeInKb = Math.Round(file.Size / 1024d);
                    builder.OpenElement(26, "tr");

                    builder.OpenElement(27, "td");
                    builder.AddAttribute(28, "class", "text-center");
                    if (file.HasBeenUploaded)
                        builder.AddMarkupContent(29, "<span class=\"oi oi-circle-check text-success\"></span>");
                    else
                        builder.AddMarkupContent(30, "<span class=\"oi oi-circle-check text-icon-light\"></span>");
                    builder.CloseElement();

                    builder.OpenElement(31, "td");
                    builder.AddContent(32, file.FileName);
                    builder.CloseElement();

                    builder.OpenElement(33, "td");
                    // ImageSrc is empty when no content type was recorded, so such rows get no
                    // preview image.
                    if (file.ImageSrc != "")
                    {
                        builder.OpenElement(34, "img");
                        builder.AddAttribute(35, "src", file.ImageSrc);
                        builder.AddAttribute(36, "style", "max-height:100px;max-width:200px;");
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.OpenElement(37, "td");
                    builder.AddAttribute(38, "class", "text-end");
                    builder.AddContent(39, string.Format("{0:#,0.##}", sizeInKb));
                    builder.CloseElement();

                    builder.OpenElement(40, "td");
                    builder.AddAttribute(41, "class", "text-end");
                    builder.OpenElement(42, "button");
                    builder.AddAttribute(43, "type", "button");
                    builder.AddAttribute(44, "class", "btn btn-sm btn-link");
                    // The lambda captures this row's entry and reads its FileId only on click, so
                    // after earlier removals have renumbered the queue it still removes the right
                    // entry.
                    builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveFromQueue(file.FileId)));
                    builder.AddMarkupContent(46, "<i class=\"fa-solid fa-trash\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(0);
            builder.AddComponentParameter(1, "Color", ButtonColor.Secondary);
            builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, UI._Cancel)));
            builder.CloseComponent();

            // The upload button appears only once something is queued; isUploading disables it so
            // a second click cannot start an overlapping run.
            if (filesQueue.Count > 0)
            {
                builder.OpenElement(4, "button");
                builder.AddAttribute(5, "type", "button");
                builder.AddAttribute(6, "disabled", isUploading);
                builder.AddAttribute(7, "class", "btn btn-primary");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UploadFileQueue));
                builder.AddContent(9, UI.UploadPhoto_UploadPhoto);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Needs the first render to have happened so modal is set; the script starts only after
        /// the modal is shown.
        /// </summary>
        public async Task ShowModal(Trip trip)
        {
            _trip = trip;
            objectWithPhotoGallery = trip;
            pi = new PhotoInsert { TripId = trip.Id };
            await modal.ShowAsync();
            // Hands the script the .NET reference so it can call [JSInvokable] members such as
            // OnPaste back on this instance.
            await JSRuntime.InvokeVoidAsync("window.sharedui.dropZone.initialize", objRef);
        }

        public async Task ShowModal(Poi poi)
        {
            _poi = poi;
            objectWithPhotoGallery = poi;
            // A fresh template carrying only PoiId replaces any TripId left from an earlier trip
            // call.
            pi = new PhotoInsert { PoiId = poi.Id };
            await modal.ShowAsync();
            await JSRuntime.InvokeVoidAsync("window.sharedui.dropZone.initialize", objRef);

        }


        public async Task HideModal()
        {
            await modal.HideAsync();

        }

        /// <summary>
        /// Runs on every hide, whether from Cancel, HideModal or the modal's own close, so the
        /// script is torn down and the queue emptied before the next ShowModal.
        /// </summary>
        private async Task OnModalHidingAsync()
        {
            await JSRuntime.InvokeVoidAsync("window.sharedui.dropZone.dispose");
            ClearFileQueue();
        }

        /// <summary>
        /// Single-file path: e.File throws when the event carries more than one file. The bytes are
        /// written into the shared pi, which is then passed to InsertPhoto.
        /// </summary>
        private async Task Upload(InputFileChangeEventArgs e)
        {
            loadingBox.Start();
            if (e.File is not null)
            {
                byte[] fileBytes;
                using (var fileStream = e.File.OpenReadStream(maxFileSize))
                {
                    fileBytes = new byte[e.File.Size];
                    // ReadExactlyAsync throws if the stream ends before Size bytes, so a short
                    // read never leaves unfilled bytes in the buffer.
                    await fileStream.ReadExactlyAsync(fileBytes, 0, (int)e.File.Size);
                }
                pi.Data = fileBytes;
                // Order appends after the existing photos: a gallery with 4 photos gives Order 4,
                // and no gallery gives 0.
                if (objectWithPhotoGallery.PhotoGallery is null)
                    pi.Order = 0;
                else
                    pi.Order = objectWithPhotoGallery.PhotoGallery.Photos.Count;
                await InsertPhoto.InvokeAsync(pi);
            }
            loadingBox.Stop();
        }


        private async Task UploadFromUrl()
        {
            loadingBox.Start();
            // A blank or whitespace url does nothing beyond starting and stopping the loading box.
            if (!string.IsNullOrWhiteSpace(url) )
            {
                byte[] fileBytes = await DownloadImageAsync(url);
                // DownloadImageAsync signals any failure with null rather than throwing, so this
                // branch is where the user is told.
                if (fileBytes is null)
                {
                    NotificationService.AddNotification(TalriNo.Shared.Notifications.enmNotificationType.Error, "Error", "Image can not be downloaded.");
                }
                else
                {
                    pi.Data = fileBytes;
                    if (objectWithPhotoGallery.PhotoGallery is null)
                        pi.Order = 0;
                    else
                        pi.Order = objectWithPhotoGallery.PhotoGallery.Photos.Count;
                    await InsertPhoto.InvokeAsync(pi);
                }
                
            }
            loadingBox.Stop();
        }

        /// <summary>
        /// Returns the body bytes for a success status; a non-success status makes
        /// EnsureSuccessStatusCode throw, and that or any network exception is caught and turned
        /// into null.
        /// </summary>
        public static async Task<byte[]> DownloadImageAsync(string imageUrl)
        {
            using (var httpClient = new HttpClient())
            {
                try
                {
                    var response = await httpClient.GetAsync(imageUrl);
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsByteArrayAsync();
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }


        protected override async Task OnInitializedAsync()
        {
            // Created here so it exists before any ShowModal passes it to script.
            objRef ??= DotNetObjectReference.Create(this);
            await base.OnInitializedAsync();
        }


        private async Task AddFilesToQueue(InputFileChangeEventArgs e)
        {
            dropClass = string.Empty;
            ErrorMessage = string.Empty;
            // GetMultipleFiles throws when more files arrive than its limit, so this check keeps
            // that call from failing; over the limit nothing is queued.
            if (e.FileCount <= maxAllowedFiles)
            {
                var files = e.GetMultipleFiles(maxAllowedFiles);
                // Example: with 2 entries queued (ids 0 and 1), three new files get ids 2, 3 and
                // 4, keeping ids equal to positions.
                int fileCount = filesQueue.Count;
                foreach (var file in files)
                {
                    var progress = new FileUploadProgress(file, file.Name, file.Size, fileCount);
                    progress.Type = file.ContentType;
                    // Each file is read fully into memory now, as raw Data for upload and as
                    // Base64 for the preview; because Data is then set, the upload loop skips its
                    // own read for these entries.
                    using (var memoryStream = new MemoryStream())
                    {
                        using var readStream = file.OpenReadStream(maxFileSize);
                        await readStream.CopyToAsync(memoryStream);
                        byte[] bytes = memoryStream.ToArray();
                        progress.Data = bytes;
                        progress.Base64 = Convert.ToBase64String(bytes);
                    }

                    filesQueue.Add(progress);
                    fileCount++;
                }
            }
            // Called explicitly so the new rows and the cleared highlight render even when no file
            // was added.
            StateHasChanged();
        }

        private async Task Cancel()
        {
            await HideModal();
        }

        private async Task UploadFileQueue()
        {
            loadingBox.Start();
            isUploading = true;
            // Renders the disabled state before the long loops start.
            await InvokeAsync(StateHasChanged);
            // The first pass fills Data only for entries lacking it, reading from the browser
            // file; entries from AddFilesToQueue or OnPaste already carry Data and are skipped.
            foreach (var file in filesQueue.OrderByDescending(x => x.FileId))
            {
                if (file.Data is null)
                {
                    using (var fileStream = file.FileData.OpenReadStream(maxFileSize))
                    {
                        byte[] fileBytes = new byte[file.Size];
                        await fileStream.ReadExactlyAsync(fileBytes, 0, (int)file.FileData.Size);
                        file.Data = fileBytes;
                    }
                }
            }

            // HasBeenUploaded lets a later click resend only the entries added since.
            foreach (var file in filesQueue.OrderByDescending(x => x.FileId))
            {
                if (!file.HasBeenUploaded)
                {
                    await UploadChunks(file);
                    file.HasBeenUploaded = true;
                }
            }
            isUploading = false;
            loadingBox.Stop();
        }
        private async Task UploadChunks(FileUploadProgress file)
        {
            // Copies only the target ids from pi plus this file's bytes, so each queued file goes
            // out as its own PhotoInsert.
            PhotoInsert pi_ = new PhotoInsert { TripId = pi.TripId, PoiId = pi.PoiId, Data = file.Data };
            // Example: a gallery with 5 photos and FileId 2 gives Order 7; without a gallery the
            // order is just the FileId. The count is reread on every call.
            if (objectWithPhotoGallery.PhotoGallery is null)
                pi_.Order = file.FileId;
            else
                pi_.Order = objectWithPhotoGallery.PhotoGallery.Photos.Count + file.FileId;
            await InsertPhoto.InvokeAsync(pi_);

        }


        /// <summary>
        /// Renumbers the remaining entries in list order: removing id 1 from ids 0, 1, 2 leaves 0,
        /// 1. Keeping ids unique matters because SingleOrDefault throws on more than one match; no
        /// StateHasChanged is needed since an EventCallback re-renders afterwards.
        /// </summary>
        private void RemoveFromQueue(int fileId)
        {
            var itemToRemove = filesQueue.SingleOrDefault(x => x.FileId == fileId);
            if (itemToRemove is not null)
            {
                filesQueue.Remove(itemToRemove);
            }

            int _FileId = 0;
            foreach (var item in filesQueue)
            {
                item.FileId = _FileId;
                _FileId += 1;
            }
        }

        private void ClearFileQueue()
        {
            filesQueue.Clear();
        }

        /// <summary>
        /// Bound through EventCallback, so the component re-renders with the new class after each
        /// call.
        /// </summary>
        private void HandleDragEnter()
        {
            dropClass = "dropzone-active";
        }

        private void HandleDragLeave()
        {
            dropClass = string.Empty;
        }


        /// <summary>
        /// One queue entry. FileData is null for pasted entries, so any code reading FileData must
        /// first find Data null; every path that creates an entry without FileData sets Data.
        /// </summary>
        private class FileUploadProgress
        {
            public string FileName { get; set; } = "";

            public FileUploadProgress(IBrowserFile File, string _FileName, long _Size, int _FileId)
            {
                FileData = File;
                FileName = _FileName;
                FileId = _FileId;
                // Stored as int and used for the KB column and the buffer length when Data is read
                // later.
                Size = (int)_Size;
            }

            public FileUploadProgress() { }

            public IBrowserFile FileData { get; set; }

            public byte[] Data { get; set; }

            public string Type { get; set; } = "";

            public string Base64 { get; set; } = "";

            /// <summary>
            /// Builds a data URL of the form data:{Type};base64,{Base64} for the preview img.
            /// </summary>
            public string ImageSrc
            {
                get
                {
                    if (string.IsNullOrEmpty(Type)) return "";
                    return $"data:{Type};base64,{Base64}";
                }
            }
            public int FileId { get; set; }

            public long UploadedBytes { get; set; }

            public int Size { get; set; }

            public bool HasBeenUploaded { get; set; }
        }

        /// <summary>
        /// Shape of the argument the script passes to OnPaste; JS interop maps its JSON properties
        /// onto these classes by name.
        /// </summary>
        public class CustomClipboardEventArgs
        {
            public CustomClipboardData ClipboardData { get; set; }
        }

        public class CustomClipboardData
        {
            public CustomClipboardItem[] Items { get; set; }
        }

        public class CustomClipboardItem
        {
            public string Kind { get; set; }
            public string Type { get; set; }
            public string Name { get; set; }
            public int Size { get; set; }
            public string Base64 { get; set; }
        }

        [JSInvokable]
        public async Task OnPaste(CustomClipboardEventArgs e)
        {
            // Only items with Kind "file" and a Type starting with "image/" are queued; each gets
            // FileId = Count, continuing the 0..Count-1 numbering, and its Base64 is both decoded
            // into Data and kept for the preview.
            foreach (var item in e.ClipboardData.Items)
            {
                if (item.Kind == "file" && item.Type.StartsWith("image/"))
                {
                    var progress = new FileUploadProgress();
                    progress.FileName = item.Name;
                    progress.Size = item.Size;
                    progress.Data = Convert.FromBase64String(item.Base64); ;
                    progress.FileId = filesQueue.Count;
                    progress.Base64 = item.Base64;
                    progress.Type = item.Type;
                    filesQueue.Add(progress);
                }
            }

            // Needed because a call from script is not an EventCallback, so nothing re-renders on
            // its own.
            StateHasChanged();
        }

        public ValueTask DisposeAsync() => DisposeAsyncCore(true);

        /// <summary>
        /// disposing is always true when called from DisposeAsync; disposing objRef stops further
        /// script calls into this instance.
        /// </summary>
        protected async ValueTask DisposeAsyncCore(bool disposing)
        {

            if (disposing)
            {
                objRef?.Dispose();
            }
        }

    }
}

/*
 * Lets the user pick or drop files into an in-memory queue, shows the queue with per-file
 * progress, and walks the queue when asked. AddFilesToQueue, RemoveFromQueue and ClearFileQueue
 * change filesQueue, and BuildRenderTree redraws the whole table from it after each event.
 * UploadFileQueue sets isUploading, which disables the picker, each row's delete button and both
 * queue buttons until it finishes. It also marks each entry it processes as uploaded. The drag
 * handlers only toggle an extra CSS class on the drop zone.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalriNo.SharedUI.Pages
{
    [Route("/photouploader")]
    public class PhotoUploader : ComponentBase
    {
        /// <summary>
        /// One queue entry per picked file. FileId is the queue's own sequence number, not a
        /// browser value, and is the key for ordering and removal. UploadedPercentage is recomputed
        /// on each read, e.g. 200,000 of 800,000 bytes gives 25; a Size of 0 makes the double
        /// division yield NaN.
        /// </summary>
        private record FileUploadProgress(IBrowserFile File, string FileName, long Size, int FileId)
        {
            public IBrowserFile FileData { get; set; } = File;
            public int FileId { get; set; } = FileId;
            public long UploadedBytes { get; set; } = 0;
            public double UploadedPercentage => (double)UploadedBytes / Size * 100;
            public bool HasBeenUploaded { get; set; } = false;
        }

        /// <summary>
        /// Entries are kept in insertion order. Display and upload both sort by FileId descending,
        /// so the most recently added file comes first.
        /// </summary>
        private List<FileUploadProgress> filesQueue = [];
        private string ErrorMessage = string.Empty;
        private string dropClass = string.Empty;
        /// <summary>
        /// True while UploadFileQueue runs; rendered as the disabled state of every control that
        /// could change the queue.
        /// </summary>
        private bool isUploading = false;
        /// <summary>
        /// Limit per single selection, checked in AddFilesToQueue; several separate selections can
        /// together queue more than this.
        /// </summary>
        private int maxAllowedFiles = 3;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The dropzone-active rule only takes effect while HandleDragEnter has added that
            // class to the drop zone.
            builder.AddMarkupContent(0, @"<style>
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
        }

    .fileProgress {
        vertical-align: middle !important;
    }

    .text-icon-light {
        color: #e9ecef;
    }
</style>");
            builder.AddMarkupContent(1, "<h3>File Uploader Example</h3>");

            // The alert shows only while AddFilesToQueue has left a message; the next selection
            // clears it.
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "alert alert-danger");
                builder.AddAttribute(4, "role", "alert");
                builder.AddContent(5, ErrorMessage);
                builder.CloseElement();
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card mb-4");
            builder.AddMarkupContent(8, "<div class=\"card-header\">Files Uploader</div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card-body ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "dropzone " + dropClass);
            builder.AddMarkupContent(13, "<label>Drag and drop your files here<br>or click here to select your files</label>");
            // InputFile passes the attributes it does not declare (drag handlers, disabled, style,
            // multiple) on to its input element. The style stretches that input across the 200px
            // drop zone, so a drop or click anywhere in it reaches the picker.
            builder.OpenComponent<InputFile>(14);
            builder.AddComponentParameter(15, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, AddFilesToQueue));
            builder.AddComponentParameter(16, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragEnter));
            builder.AddComponentParameter(17, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragLeave));
            builder.AddComponentParameter(18, "disabled", isUploading);
            builder.AddComponentParameter(19, "style", "width:100%;height:200px;position:relative;top:-36px;margin-bottom:-40px;");
            builder.AddComponentParameter(20, "multiple", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (filesQueue.Count > 0)
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "card mb-4");
                builder.AddMarkupContent(23, "<div class=\"card-header\">Upload queue</div>");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "card-body");
                builder.OpenElement(26, "table");
                builder.AddAttribute(27, "class", "table table-sm");
                builder.AddMarkupContent(28, "<thead><tr><th></th>"
                    + "<th class=\"text-center\" style=\"width:50px\">%</th>"
                    + "<th style=\"width:170px;\"></th>"
                    + "<th>FileName</th>"
                    + "<th class=\"text-end\" style=\"width:80px;\">Size (KB)</th>"
                    + "<th></th></tr></thead>");
                builder.OpenElement(29, "tbody");

                // Sequence numbers inside the loop are constants, so every row reuses the same
                // ones and rows are diffed by position.
                foreach (var file in filesQueue.OrderByDescending(x => x.FileId))
                {
                    // Rounded to whole KB, e.g. 1,536,000 bytes gives 1500, which the format below
                    // shows as 1,500. Decimal places never appear after this rounding.
                    var sizeInKb = Math.Round(file.Size / 1024d);
                    var percentage = Math.Round(file.UploadedPercentage);

                    builder.OpenElement(30, "tr");

                    builder.OpenElement(31, "td");
                    builder.AddAttribute(32, "class", "text-center");
                    if (file.HasBeenUploaded)
                    {
                        builder.AddMarkupContent(33, "<span class=\"oi oi-circle-check text-success\"></span>");
                    }
                    else
                    {
                        builder.AddMarkupContent(34, "<span class=\"oi oi-circle-check text-icon-light\"></span>");
                    }
                    builder.CloseElement();

                    builder.OpenElement(36, "td");
                    builder.AddAttribute(37, "class", "text-end");
                    builder.AddContent(38, $"{percentage}%");
                    builder.CloseElement();

                    builder.OpenElement(40, "td");
                    builder.OpenElement(41, "progress");
                    // Both bounds are raw byte counts, so the bar fills in step with
                    // UploadedBytes.
                    builder.AddAttribute(42, "value", file.UploadedBytes);
                    builder.AddAttribute(43, "max", file.Size);
                    builder.AddAttribute(44, "class", "fileProgress");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(46, "td");
                    builder.AddContent(47, file.FileName);
                    builder.CloseElement();

                    builder.OpenElement(49, "td");
                    builder.AddAttribute(50, "class", "text-end");
                    builder.AddContent(51, string.Format("{0:#,0.##}", sizeInKb));
                    builder.CloseElement();

                    builder.OpenElement(53, "td");
                    builder.AddAttribute(54, "class", "text-end");
                    builder.OpenElement(55, "button");
                    builder.AddAttribute(56, "type", "button");
                    builder.AddAttribute(57, "class", "btn btn-sm btn-link");
                    builder.AddAttribute(58, "disabled", isUploading);
                    // The lambda captures this row's file, so each button removes its own entry by
                    // FileId.
                    builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveFromQueue(file.FileId)));
                    builder.AddMarkupContent(60, "<span class=\"oi oi-trash\" aria-hidden=\"true\"></span>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "btn-group w-100");
                builder.AddAttribute(64, "role", "group");
                builder.AddAttribute(65, "aria-label", "Basic mixed styles example");

                builder.OpenElement(66, "button");
                builder.AddAttribute(67, "type", "button");
                builder.AddAttribute(68, "disabled", isUploading);
                builder.AddAttribute(69, "class", "btn btn-sm btn-success");
                builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UploadFileQueue));
                builder.AddContent(71, "Upload file queue");
                builder.CloseElement();

                builder.OpenElement(73, "button");
                builder.AddAttribute(74, "type", "button");
                builder.AddAttribute(75, "disabled", isUploading);
                builder.AddAttribute(76, "class", "btn btn-sm btn-info");
                builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFileQueue));
                builder.AddContent(78, "Clear file queue");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void AddFilesToQueue(InputFileChangeEventArgs e)
        {
            // Drops the highlight set by HandleDragEnter once a selection arrives, and any earlier
            // error.
            dropClass = string.Empty;
            ErrorMessage = string.Empty;

            // An oversized selection is rejected as a whole: a message is set and nothing is
            // queued. This check comes first because GetMultipleFiles throws when the count
            // exceeds its limit.
            if (e.FileCount > maxAllowedFiles)
            {
                ErrorMessage = $"A maximum of {maxAllowedFiles} is allowed, you have selected {e.FileCount} files!";
                return;
            }

            var files = e.GetMultipleFiles(maxAllowedFiles);
            // New ids continue from the highest id present, e.g. ids 0, 1 and 4 give 5, 6 and so
            // on. An empty queue restarts at 0, so ids stay unique within the queue.
            var fileCount = filesQueue.Count == 0 ? 0 : filesQueue.Max(x => x.FileId) + 1;
            foreach (var f in files)
            {
                var prog = new FileUploadProgress(f, f.Name, f.Size, fileCount);
                filesQueue.Add(prog);
                fileCount++;
            }
        }

        private async Task UploadFileQueue()
        {
            isUploading = true;
            // Renders once with isUploading set, so the controls are disabled before the loop
            // starts.
            await InvokeAsync(StateHasChanged);

            foreach (var file in filesQueue.OrderByDescending(x => x.FileId))
            {
                // Entries already marked are skipped, so a second run only processes files added
                // since the last one.
                if (!file.HasBeenUploaded)
                {
                    await UploadChunks(file);
                    file.HasBeenUploaded = true;
                }
            }

            // The EventCallback re-renders after this task completes, showing the re-enabled
            // controls and the check marks.
            isUploading = false;
        }

        private async Task UploadChunks(FileUploadProgress file)
        {
            var chunkSize = 400000L;
            var fileSize = file.Size;
            var numberOfFullChunks = fileSize / chunkSize;
            var theRest = fileSize % chunkSize;

            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.FileName);
            var extension = Path.GetExtension(file.FileName);
            var newFileName = $"{DateTime.Now.Ticks}-{fileNameWithoutExtension}{extension}";
        }

        private void RemoveFromQueue(int fileId)
        {
            // FileIds are unique in the queue, so SingleOrDefault finds at most one match; an
            // unknown id changes nothing.
            var found = filesQueue.SingleOrDefault(x => x.FileId == fileId);
            if (found is not null)
                filesQueue.Remove(found);
        }

        private void ClearFileQueue()
        {
            // Removes every entry, uploaded or not; the next file added then gets id 0 again.
            filesQueue.Clear();
        }

        private void HandleDragEnter()
        {
            // The class is appended to the drop zone's class list, switching on the
            // dropzone-active style.
            dropClass = "dropzone-active";
        }

        private void HandleDragLeave()
        {
            dropClass = string.Empty;
        }
    }
}

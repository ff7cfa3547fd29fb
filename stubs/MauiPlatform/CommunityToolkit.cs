// Plain stand-in for the CommunityToolkit.Maui members that ClientService calls: a Toast that
// writes its text to the log, and a file saver that saves into the Downloads folder.
namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long,
    }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public class Toast : IToast
    {
        private readonly string text;

        private Toast(string text) => this.text = text;

        /// <summary>
        /// The duration and text size are dropped, whereas the toolkit uses them to set how long
        /// and how large the toast shows.
        /// </summary>
        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
        {
            return new Toast(message);
        }

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine("Toast: " + text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Storage
{
    public class FileSaverResult
    {
        public FileSaverResult(string? filePath, Exception? exception)
        {
            FilePath = filePath;
            Exception = exception;
        }

        public string? FilePath { get; }
        public Exception? Exception { get; }
        public bool IsSuccessful => Exception == null;
    }

    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Saves into the Downloads folder; there is no picker to choose a place.
    /// </summary>
    public class FileSaver : IFileSaver
    {
        public static IFileSaver Default { get; } = new FileSaver();

        public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, Path.GetFileName(fileName));
                await using var file = File.Create(path);
                await stream.CopyToAsync(file, cancellationToken);
                return new FileSaverResult(path, null);
            }
            catch (Exception ex)
            {
                return new FileSaverResult(null, ex);
            }
        }
    }
}

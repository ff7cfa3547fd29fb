namespace TalriNo.Shared.Models
{
    /// <summary>
    /// An entity that can own a photo gallery, found through the nullable PhotoGalleryId.
    /// </summary>
    public interface IObjectWithPhotoGallery
    {
        int? PhotoGalleryId { get; set; }

        PhotoGallery? PhotoGallery { get; set; }

        /// <summary>
        /// Original Trip object of entity.
        /// (Entity can be separate object, e.g. PoiRoute or CheckList)
        /// </summary>
        Trip? Trip { get; }
    }
}

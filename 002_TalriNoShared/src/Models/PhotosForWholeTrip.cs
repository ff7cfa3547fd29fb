/*
 * Presents all photos of a trip as one gallery, taken from the trip's own gallery and from every
 * point's gallery. The gallery is built on first read and then cached.
 */
namespace TalriNo.Shared.Models
{
    public class PhotosForWholeTrip : IObjectWithPhotoGallery
    {
        Trip _trip;

        PhotoGallery _photoGallery;
        /// <summary>
        /// The id and both setters throw; only reading PhotoGallery is supported.
        /// </summary>
        public int? PhotoGalleryId { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public PhotoGallery PhotoGallery { get {
                if (_photoGallery == null) CreatePhotoGallery();
                return _photoGallery;
            } set => throw new NotImplementedException(); }
        public Trip Trip { get => _trip; }
        public PhotosForWholeTrip(Trip trip)
        {
            _trip = trip;
        }
        void CreatePhotoGallery()
        {
            _photoGallery = new PhotoGallery();
            List<Photo> photos = [];
            if(_trip.PhotoGallery!=null) foreach (Photo photo in _trip.PhotoGallery.Photos) { photos.Add(photo); }
            foreach (Poi poi in _trip.Pois)
            {
                if (poi.PhotoGallery != null) foreach (Photo photo in poi.PhotoGallery.Photos) { photos.Add(photo); }
            }
            // Nulls sort first, and the stable sort keeps trip photos ahead of point photos that
            // share a date. Later changes to the trip are not picked up once the gallery is
            // cached.
            _photoGallery.Photos = photos.OrderBy(photo => photo.DateOfOrigin).ToOrderingList();
        }
    }
}

/*
 * Groups photos into one gallery and holds them in an ordering list that trips and points can
 * reference.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
    public class PhotoGallery : BaseDbObject
    {
        public OrderingList<Photo> Photos { get; set; }
        public PhotoGallery()
        {

        }
    }
}

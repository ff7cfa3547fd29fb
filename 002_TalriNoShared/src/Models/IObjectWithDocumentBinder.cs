namespace TalriNo.Shared.Models
{
    /// <summary>
    /// An entity that can own a document binder, found through the nullable DocumentBinderId.
    /// </summary>
    public interface IObjectWithDocumentBinder
    {
        int? DocumentBinderId { get; set; }

        DocumentBinder? DocumentBinder { get; set; }
          /// <summary>
          /// Original Trip object of entity.
          /// (Entity can be separate object, e.g. PoiRoute or CheckList)
          /// </summary>
        Trip? Trip { get; }
    }
}

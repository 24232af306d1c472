/*
 * A quick product search result carrying the thumbnail bytes and an image URL.
 */
namespace MileLio.Entities.PresentationModelDefinitions
{
    public class QuickFindProductosResult
    {
        public byte[] Thumbnail { get; set; }
        public string ImageURL { get; set; }
    }
}

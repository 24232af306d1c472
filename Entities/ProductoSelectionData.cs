/*
 * Selection row for a product, carrying its image as thumbnail bytes and as a URL.
 */
namespace MileLio.Entities
{
    public class ProductoSelectionData : EntitySelectionData<Producto>
    {
        public byte[] Thumbnail { get; set; }
        public string ImageURL { get; set; }
    }
}

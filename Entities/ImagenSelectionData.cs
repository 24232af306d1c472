/*
 * A search row for images that carries only the thumbnail bytes, not the full image.
 */
namespace MileLio.Entities
{
    public class ImagenSelectionData : EntitySelectionData<Imagen>
    {
        public byte[] Thumbnail { get; set; }
    }
}

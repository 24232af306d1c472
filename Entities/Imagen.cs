/*
 * An image held as full bytes, thumbnail bytes and a URL.
 */
namespace MileLio.Entities
{
    public class Imagen : STEntity
    {
        /// <summary>
        /// Another name for the inherited ID; reading or writing it reads or writes ID.
        /// </summary>
        public long IDImagen { get => ID; set => ID = value; }

        public byte[] Img { get; set; }
        public byte[] Thumbnail { get; set; }
        public string ImageURL { get; set; }
    }
}

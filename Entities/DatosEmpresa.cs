/*
 * A company's data: its typed addresses, in a collection that starts empty, and one contact.
 */
namespace MileLio.Entities
{
    public class DatosEmpresa : STEntity
    {
        public TrackableCollection<DatosEmpresaDireccion> Direcciones { get; set; } = new TrackableCollection<DatosEmpresaDireccion>();
        public DatosEmpresaContacto Contacto { get; set; }
    }
}

namespace MileLio.Entities
{
    /// <summary>
    /// A saved layout of a screen's main grid: public when IDUsuario is null, else private to
    /// that user. CasoUso is the screen's type name.
    /// </summary>
    public class CasoUsoGridView : STEntity
    {
        public string Nombre { get; set; }

        public string CasoUso { get; set; }

        public long? IDUsuario { get; set; }

        public string Layout { get; set; }
    }
}

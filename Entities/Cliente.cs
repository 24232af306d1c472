namespace MileLio.Entities
{
    public class Cliente : STEntity
    {
        public long IDCliente { get => ID; set => ID = value; }

        public string Nombre { get; set; }

        public virtual string FullNombre => Nombre;

        /// <summary>
        /// The customer's main address, or null when it has none.
        /// </summary>
        public virtual Direccion GetDireccion()
        {
            return null;
        }

        public override string ToString()
        {
            return FullNombre;
        }
    }
}

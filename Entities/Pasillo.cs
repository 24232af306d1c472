/*
 * An aisle entity whose only own data is an active flag.
 */
namespace MileLio.Entities
{
    public class Pasillo : STEntity
    {
        public bool Activo { get; set; }
    }
}

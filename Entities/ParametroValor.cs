/*
 * A value a parameter may take, identified by its Codigo; ParametrosValues lists such codes.
 */
namespace MileLio.Entities
{
    public class ParametroValor : STEntity
    {
        public string Codigo { get; set; }
    }
}

/*
 * Customer data for the order system, all held as text, the ID included.
 */
namespace MileLio.Entities.OMS
{
    public class ClientData
    {
        /// <summary>
        /// Sets all four properties in the order name, number, email, id; since all are strings,
        /// swapped arguments still compile.
        /// </summary>
        public ClientData(string name, string number, string email, string id)
        {
            Name = name;
            Number = number;
            Email = email;
            ID = id;
        }

        public string Name { get; set; }
        public string Number { get; set; }
        public string Email { get; set; }
        public string ID { get; set; }
    }
}

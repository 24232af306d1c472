namespace MileLio.Entities
{
    public class PosSelectionData : EntitySelectionData<POS>
    {
        public string Nombre { get; set; }
    }
}

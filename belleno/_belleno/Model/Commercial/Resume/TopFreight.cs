namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// A row of the load report: quantity of a product to take to a client.
    /// </summary>
    public class TopFreight
    {
        public string Salesman { get; set; }
        public string Client { get; set; }
        public string Product { get; set; }
        public decimal QuantityItem { get; set; }
        public decimal TotalAmmountSolds { get; set; }
    }
}

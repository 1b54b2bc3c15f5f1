namespace _belleno.Model.Global
{
    /// <summary>
    /// Address returned by the postal code (CEP) lookup. PostalCodeIsValid is set only when the
    /// lookup succeeded.
    /// </summary>
    public class PostalCodeView
    {
        public bool PostalCodeIsValid { get; set; }
        public string Street { get; set; }
        public string Neighborhood { get; set; }
        public string City { get; set; }
        public int CityCode { get; set; }
        public string State { get; set; }
        public string StateInitials { get; set; }
        public int StateCode { get; set; }
    }
}

namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Trip details: port of entry, arrival and departure dates as strings, and final destination
    /// country.
    /// </summary>
    public class GBTrip
    {
        public string portOfEntry { get; set; }
        public string arrivalDate { get; set; }
        public string departureDate { get; set; }
        public GBFinalDestinationCountry finalDestinationCountry { get; set; }
    }
}

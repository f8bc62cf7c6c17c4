namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Nationality, given only by its ICAO code string.
    /// </summary>
    public class GBNationality
    {
        public string icaoCode { get; set; }
    }
}

/*
 * Creates a country lookup table holding a three-letter code, a number and an eligibility flag, in
 * the database the host application reaches through SmartApp, and seeds it. A caller builds
 * CountryCodes with the host application object, then calls Create to run the setup batch in
 * CreateString, and then calls Update to mark the GBR row eligible. The two methods share only the
 * stored application reference. Neither returns a value or reads rows back, so whatever the SQL
 * does is reported only through the provider's Execute. Create inserts rows only when it also
 * creates the table, so the later Update call is what sets GBR's final flag.
 */
namespace sage_etaxfree.SQL
{
    /// <summary>
    /// Holds the setup SQL and the two calls that run it, but keeps no connection or row data of
    /// its own. Each call walks SmartApp.Engine.DataManager.MainProvider at the moment it runs, so
    /// it uses whatever provider the host exposes at that time. Nothing read from the table is
    /// cached here, so code that needs a country's eligibility has to query UXTaxFreeCountryCodes
    /// itself. Instances carry no state besides SmartApp and CreateString, so two instances built
    /// on the same host run the same SQL against the same provider.
    /// </summary>
    public class CountryCodes
    {
        /// <summary>
        /// Host application handle, read by both Create and Update to reach the data provider. It
        /// starts as null, and in this class only the constructor assigns it. The constructor
        /// copies its argument without checking it, so building an instance with null succeeds. The
        /// problem shows up later, as a NullReferenceException when Create or Update first reads
        /// SmartApp.Engine. Because the field is not readonly, any code added to this class could
        /// reassign it between calls. Create and Update would then act on whichever host the field
        /// holds at that moment.
        /// </summary>
        private SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp = null;

        /// <summary>
        /// Idempotent setup batch. The existence check looks only at TABLE_NAME and not at
        /// TABLE_SCHEMA, so a table with this name in any schema counts as present, and nothing is
        /// created in dbo. The table has no key or unique constraint, and every column allows NULL.
        /// That means nothing in the database stops a second row for the same ISO3 or NumCode, so
        /// readers that expect one row per country depend on this batch running its inserts only
        /// once. The INSERT lists name the columns in lower case (iso3, numcode) while the CREATE
        /// declares ISO3 and NumCode, so the batch relies on a case-insensitive database collation
        /// to resolve them. The N'...' literals are converted to char(3) on insert, and every code
        /// shown is exactly three letters, so none are padded or cut. The NumCode values shown stay
        /// well inside the smallint range of -32768 to 32767; the largest is 894. TaxFreeEligible
        /// is 1 for eligible rows and 0 otherwise. GBR is inserted with 0 here, and Update is what
        /// sets it to 1 afterwards.
        /// </summary>
        public string CreateString = @"
    IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='UXTaxFreeCountryCodes') 
    BEGIN
    CREATE TABLE [dbo].[UXTaxFreeCountryCodes](
	    [ISO3] [char](3) NULL,
	    [NumCode] [smallint] NULL,
	    [TaxFreeEligible] [bit] NULL
    ) ON [PRIMARY]

    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'AND', 20, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ARE', 784, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'AFG', 4, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ATG', 28, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'AIA', 660, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ALB', 8, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ARM', 51, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ANT', 530, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'AGO', 24, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ARG', 32, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ASM', 16, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'AUT', 40, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'AUS', 36, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ABW', 533, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'AZE', 31, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BIH', 70, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BRB', 52, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BGD', 50, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BEL', 56, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BFA', 854, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BGR', 100, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BHR', 48, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BDI', 108, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BEN', 204, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BMU', 60, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BRN', 96, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BOL', 68, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BRA', 76, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BHS', 44, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BTN', 64, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BWA', 72, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BLR', 112, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'BLZ', 84, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CAN', 124, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'COD', 180, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CAF', 140, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'COG', 178, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CHE', 756, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CIV', 384, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'COK', 184, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CHL', 152, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CMR', 120, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CHN', 156, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'COL', 170, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CRI', 188, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CUB', 192, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CPV', 132, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CYP', 196, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CZE', 203, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'DEU', 276, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'DJI', 262, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'DNK', 208, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'DMA', 212, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'DOM', 214, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'DZA', 12, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ECU', 218, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'EST', 233, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'EGY', 818, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ESH', 732, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ERI', 232, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ESP', 724, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ETH', 231, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'FIN', 246, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'FJI', 242, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'FLK', 238, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'FSM', 583, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'FRO', 234, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'FRA', 250, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GAB', 266, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GBR', 826, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GRD', 308, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GEO', 268, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GUF', 254, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GHA', 288, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GIB', 292, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GRL', 304, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GMB', 270, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GIN', 324, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GLP', 312, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GNQ', 226, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GRC', 300, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GTM', 320, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GUM', 316, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GNB', 624, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'GUY', 328, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'HKG', 344, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'HND', 340, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'HRV', 191, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'HTI', 332, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'HUN', 348, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'IDN', 360, 1)

    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'IMN', 833, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'IRL', 372, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ISR', 376, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'IND', 356, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'IRQ', 368, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'IRN', 364, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ISL', 352, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ITA', 380, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'JAM', 388, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'JOR', 400, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'JPN', 392, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KEN', 404, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KGZ', 417, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KHM', 116, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KIR', 296, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'COM', 174, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KNA', 659, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PRK', 408, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KOR', 410, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KWT', 414, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'CYM', 136, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'KAZ', 398, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LAO', 418, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LBN', 422, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LCA', 662, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LIE', 438, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LKA', 144, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LBR', 430, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LSO', 426, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LTU', 440, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LUX', 442, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LVA', 428, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'LBY', 434, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MAR', 504, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MCO', 492, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MDA', 498, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MDG', 450, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MHL', 584, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MKD', 807, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MLI', 466, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MMR', 104, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MNG', 496, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MAC', 446, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MNP', 580, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MTQ', 474, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MRT', 478, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MSR', 500, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MLT', 470, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MUS', 480, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MDV', 462, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MWI', 454, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MEX', 484, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MYS', 458, 1)

    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MYT', 175, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'MOZ', 508, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NAM', 516, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NCL', 540, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NER', 562, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NFK', 574, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NGA', 566, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NIC', 558, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NLD', 528, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NOR', 578, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NPL', 524, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NRU', 520, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NIU', 570, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'NZL', 554, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'OMN', 512, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PAN', 591, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PER', 604, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PYF', 258, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PNG', 598, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PHL', 608, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PAK', 586, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'POL', 616, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SPM', 666, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PCN', 612, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PRI', 630, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PRT', 620, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PLW', 585, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'PRY', 600, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'QAT', 634, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'REU', 638, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ROU', 642, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'RUS', 643, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'RWA', 646, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SAU', 682, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SLB', 90, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SYC', 690, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SDN', 736, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SWE', 752, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SGP', 702, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SHN', 654, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SVN', 705, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SJM', 744, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SVK', 703, 0)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SLE', 694, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SMR', 674, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SEN', 686, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SOM', 706, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SUR', 740, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'STP', 678, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SLV', 222, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SYR', 760, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SWZ', 748, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TCA', 796, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TCD', 148, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TGO', 768, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'THA', 764, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TJK', 762, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TKL', 772, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TKM', 795, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TUN', 788, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TON', 776, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TUR', 792, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TTO', 780, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TUV', 798, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TWN', 158, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TZA', 834, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'UKR', 804, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'UGA', 800, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'USA', 840, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'URY', 858, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'UZB', 860, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'VAT', 336, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'VCT', 670, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'VEN', 862, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'VGB', 92, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'VIR', 850, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'VNM', 704, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'VUT', 548, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'WLF', 876, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'WSM', 882, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'YEM', 887, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ZAF', 710, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ZMB', 894, 1)
     
    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'ZWE', 716, 1)

    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'TLS', 626, 1)

    INSERT [dbo].[UXTaxFreeCountryCodes] ([iso3], [numcode], [TaxFreeEligible]) VALUES (N'SRB', 688, 1)

    END";

        /// <summary>
        /// Only stores the handle and does no database work. An instance can therefore be built
        /// before the database is reachable, and a missing or broken provider is not detected until
        /// Create or Update runs. The constructor does not call Create, so creating an instance
        /// does not create the table. The caller must invoke Create itself before anything reads
        /// the table or before Update runs. If that order is skipped, the SQL in Update refers to a
        /// table the server does not know.
        /// </summary>
        public CountryCodes(SmartFramework.Sage50c.Interfaces.ISmartApp smartApp)
        {
            // This is the only assignment of SmartApp in the class, and no null check comes before
            // it. Create and Update both rely on it having a usable value, so passing a real host
            // object here is a precondition for both. Nothing else in this class can fill the
            // field in after construction. A null given here therefore stays null for the life of
            // the instance, and every later call on it fails the same way.
            SmartApp = smartApp;
        }

        /// <summary>
        /// Sends the whole CreateString text to the provider in one Execute call, so the existence
        /// test and the BEGIN...END block run as a single T-SQL batch. When the table is already
        /// present, the entire block is skipped, inserts included. Calling Create again therefore
        /// changes no data. For example, the first call on an empty database creates the table and
        /// inserts GBR with 0. A second call finds the table name and does nothing, so a GBR flag
        /// already set to 1 by Update stays 1. CreateString is read at call time, so any value
        /// assigned to that public field beforehand is what runs.
        /// </summary>
        public void Create()
        {
            // Create neither catches nor checks anything from this call, so any exception Execute
            // raises reaches the caller directly. A partly run batch is not rolled back here. The
            // trailing arguments are the same as those in Update's call, so they should stay
            // matched if either call changes. No result is read back, so a caller cannot tell from
            // Create alone whether the table was just created or already existed. Both outcomes
            // look the same to it.
            SmartApp.Engine.DataManager.MainProvider.Execute(CreateString, 0, -1);
        }

        /// <summary>
        /// Sets TaxFreeEligible to 1 on every row whose ISO3 is GBR. After a single run of the
        /// seeding inserts there is exactly one such row. Since the table has no unique constraint,
        /// every matching row is changed if more exist. Running Update again leaves the table in
        /// the same state, so it can be repeated. It must come after Create. On a database where
        /// the table does not exist yet, the statement names an unknown object and the server
        /// rejects it. Nothing here checks the number of rows changed, so zero matching rows passes
        /// silently.
        /// </summary>
        public void Update()
        {
            // Unlike CreateString, this statement names the table without a schema. SQL Server
            // therefore resolves it through the connecting user's default schema and then dbo, so
            // it finds the table Create made in dbo unless another schema the user defaults to has
            // a table with the same name. The column names here match the CREATE exactly. The
            // literal 'GBR' fills char(3) exactly, and SQL Server ignores trailing spaces when
            // comparing, so padding does not matter. Traced: the seeded row (GBR, 826, 0) becomes
            // (GBR, 826, 1), and all other rows are left unchanged.
            SmartApp.Engine.DataManager.MainProvider.Execute("UPDATE [UXTaxFreeCountryCodes] SET TaxFreeEligible = 1 WHERE ISO3 = 'GBR';", 0, -1);
        }
    }
}

-- Stand-in for the Sage 50c company database (SQL Server): the tables BravaVan reads and
-- writes, in SQLite's dialect. The stand-in's data provider runs this when it opens a file.
CREATE TABLE IF NOT EXISTS Item (ItemID TEXT PRIMARY KEY, Description TEXT, ShortDescription TEXT,
  BarCode TEXT, BarCodeType INTEGER DEFAULT 0, UnitOfSaleID TEXT, Discontinued INTEGER DEFAULT 0,
  DtAlt DATETIME, HrAlt REAL);
CREATE TABLE IF NOT EXISTS ItemNames (ItemID TEXT, LanguageID TEXT, Description TEXT, ShortDescription TEXT,
  PRIMARY KEY (ItemID, LanguageID));
CREATE TABLE IF NOT EXISTS PriceLine (PriceLineID INTEGER PRIMARY KEY, Description TEXT, ShortDescription TEXT);
CREATE TABLE IF NOT EXISTS ItemSellingPrices (ItemID TEXT, PriceLineID INTEGER, SizeID INTEGER DEFAULT 0,
  ColorID INTEGER DEFAULT 0, UnitPrice REAL, TaxIncludedPrice REAL, DtAlt DATETIME,
  PRIMARY KEY (ItemID, PriceLineID, SizeID, ColorID));
CREATE TABLE IF NOT EXISTS POSIdentity (POSItemID TEXT PRIMARY KEY, ItemID TEXT);
CREATE TABLE IF NOT EXISTS ConfStores (StoreID INTEGER PRIMARY KEY, Description TEXT);
CREATE TABLE IF NOT EXISTS ConfGeneric (Key1 TEXT, Key2 TEXT, SettingValue TEXT, PRIMARY KEY (Key1, Key2));
CREATE TABLE IF NOT EXISTS UX_SD_ExtraData (Key1 TEXT, Key2 TEXT, EntityID TEXT, Entity TEXT, Value TEXT,
  OtherValue TEXT, DtAlt DATETIME, UserAlt INTEGER, WorkstationID INTEGER, SessionID INTEGER);
CREATE TABLE IF NOT EXISTS UX_SD_SyncLogs (ID INTEGER PRIMARY KEY AUTOINCREMENT, Entity TEXT, EntityID TEXT,
  Key1 TEXT, Key2 TEXT, Value TEXT, DtAlt DATETIME, UserAlt INTEGER, WorkstationID INTEGER, SessionID INTEGER);

-- Sample company for the Sage 50c stand-in (SQLite): three items on price line 1 with EANs,
-- store 1 and the BravaVan settings for it (Solum SaaS on 127.0.0.1:8085, admin/admin, JLD/LOJA1).
-- Load after schema.sql:  cat stubs/Sage50c/schema.sql stubs/Sage50c/sample.sql | sqlite3 "$SAGE50C_DB"
INSERT OR REPLACE INTO PriceLine (PriceLineID, Description, ShortDescription) VALUES (1, 'PVP 1', 'PVP 1');
INSERT OR REPLACE INTO ConfStores (StoreID, Description) VALUES (1, 'Loja 1');
INSERT OR REPLACE INTO Item (ItemID, Description, ShortDescription, BarCode, UnitOfSaleID, DtAlt, HrAlt) VALUES
  ('A001', 'Arroz carolino 1 kg', 'Arroz 1kg', '5601234000011', 'UN', '2024-01-10 00:00:00', 0.5),
  ('A002', 'Azeite virgem extra 75 cl', 'Azeite 75cl', '5601234000028', 'UN', '2024-01-10 00:00:00', 0.5),
  ('A003', 'Café moído 250 g', 'Café 250g', '5601234000035', 'UN', '2024-01-10 00:00:00', 0.5);
INSERT OR REPLACE INTO ItemNames (ItemID, LanguageID, Description, ShortDescription) VALUES
  ('A001', 'PTG', 'Arroz carolino 1 kg', 'Arroz 1kg'),
  ('A002', 'PTG', 'Azeite virgem extra 75 cl', 'Azeite 75cl'),
  ('A003', 'PTG', 'Café moído 250 g', 'Café 250g');
INSERT OR REPLACE INTO ItemSellingPrices (ItemID, PriceLineID, SizeID, ColorID, UnitPrice, TaxIncludedPrice, DtAlt) VALUES
  ('A001', 1, 0, 0, 1.22, 1.29, '2024-01-10 00:00:00'),
  ('A002', 1, 0, 0, 6.50, 7.99, '2024-01-10 00:00:00'),
  ('A003', 1, 0, 0, 2.84, 3.49, '2024-01-10 00:00:00');
INSERT OR REPLACE INTO POSIdentity (POSItemID, ItemID) VALUES
  ('5601234000011', 'A001'), ('5601234000012', 'A001'),
  ('5601234000028', 'A002'),
  ('5601234000035', 'A003');
INSERT OR REPLACE INTO ConfGeneric (Key1, Key2, SettingValue) VALUES ('BravaVan', 'Settings',
'{"Stores":[{"StoreID":"1","Provider":"Solum SaaS","URL":"http://127.0.0.1:8085/common/api/v2/token","URL2":"http://127.0.0.1:8085/common/api/v2/common/articles","User":"admin","Password":"ITCO5EuKZixgF5QtUSyTE0cTElLlqF3ucB/8YGsdFH4=","Company":"JLD","StoreCode":"LOJA1","Active":"1","PriceLine":"1","NumberItemsBatch":"2","QuerySQL":"select I.ItemID as ItemID, ITN.ShortDescription as DescricaoCurta, ITN.Description as Descricao, I.BarCode as CodigoBarras, round(ITS.TaxIncludedPrice, 2) as PrecoVendaCIVA from Item I INNER JOIN ItemNames ITN ON ITN.ItemID = I.ItemID and ITN.LanguageID = ''PTG'' INNER JOIN ItemSellingPrices ITS ON ITS.ItemID = I.ItemID and ITS.PriceLineID = @PriceLine and ITS.SizeID = 0 and ITS.ColorID = 0 where ITS.TaxIncludedPrice > 0","Fields":[{"Name":"ITEM_ID","Value":"ItemID"},{"Name":"ITEM_NAME","Value":"DescricaoCurta"},{"Name":"ITEM_DESCRIPTION","Value":"Descricao"},{"Name":"BARCODE","Value":"CodigoBarras"},{"Name":"SALE_PRICE","Value":"PrecoVendaCIVA"},{"Name":"SKU","Value":"ItemID"}]}]}');

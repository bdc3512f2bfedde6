CREATE TABLE Orders (OrderID INTEGER PRIMARY KEY AUTOINCREMENT, CustomerID TEXT, EmployeeID INTEGER, OrderDate DATETIME, Freight NUMERIC,
    ShipName TEXT, ShipAddress TEXT, ShipCity TEXT, ShipRegion TEXT, ShipPostalCode TEXT, ShipCountry TEXT);
INSERT INTO Orders VALUES
    (10248, 'VINET', 5, '1996-07-04 00:00:00', 32.38, 'Vins et alcools', '59 rue de l''Abbaye', 'Reims', NULL, '51100', 'France'),
    (10249, 'TOMSP', 6, '1996-07-05 00:00:00', 11.61, 'Toms Spezialitäten', 'Luisenstr. 48', 'Münster', NULL, '44087', 'Germany'),
    (10250, 'HANAR', 4, '1996-07-08 00:00:00', 65.83, 'Hanari Carnes', 'Rua do Paço, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil'),
    (10251, 'VICTE', 3, '1996-07-08 00:00:00', 41.34, 'Victuailles', '2, rue du Commerce', 'Lyon', NULL, '69004', 'France'),
    (10252, 'SUPRD', 4, '1996-07-09 00:00:00', 51.30, 'Suprêmes délices', 'Tirou, 255', 'Charleroi', NULL, '6000', 'Belgium'),
    (10253, 'HANAR', 3, '1996-07-10 00:00:00', 58.17, 'Hanari Carnes', 'Rua do Paço, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil'),
    (10254, 'CHOPS', 5, '1996-07-11 00:00:00', 22.98, 'Chop-suey', 'Hauptstr. 31', 'Bern', NULL, '3012', 'Switzerland'),
    (10255, 'RICSU', 9, '1996-07-12 00:00:00', 148.33, 'Richter', 'Starenweg 5', 'Genève', NULL, '1204', 'Switzerland');

-- magData.0.edb (DB_CATALOG, attached as aunits / magData0): the catalogue of units.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE Families(Family TEXT PRIMARY KEY, Color TEXT, SortBy INTEGER, Desc_en TEXT, Desc_it TEXT);
INSERT INTO Families VALUES('chiller_air','#3888C2',1,'Air-cooled chillers and heat pumps','Refrigeratori e pompe di calore condensati ad aria'),
('chiller_water','#1D589A',2,'Water-cooled chillers and heat pumps','Refrigeratori e pompe di calore condensati ad acqua'),
('air_handling','#E26358',3,'Fan coils','Ventilconvettori'),
('other','#EF950E',4,'Dry coolers and remote condensers','Dry cooler e condensatori remoti');
CREATE TABLE SubTypes(SubType TEXT PRIMARY KEY, Family TEXT, Desc_en TEXT, Desc_it TEXT);
INSERT INTO SubTypes VALUES('air_chiller','chiller_air','Air-cooled chillers','Refrigeratori condensati ad aria'),
('air_heatpump','chiller_air','Air-to-water heat pumps','Pompe di calore aria-acqua'),
('water_heatpump','chiller_water','Water-to-water heat pumps','Pompe di calore acqua-acqua'),
('fan_coil','air_handling','Fan coils','Ventilconvettori'),
('dry_cooler','other','Dry coolers','Dry cooler'),
('remote_condenser','other','Remote condensers','Condensatori remoti');
-- Unit1_from/to: cooling capacity range (kW), Unit2_from/to: heating capacity range, read by the searches.
CREATE TABLE Units(Code TEXT PRIMARY KEY, SubType TEXT, isObsolete INTEGER, isSelectable INTEGER, isOOP INTEGER,
  Certifications TEXT, Image TEXT, Unit1_from INTEGER, Unit1_to INTEGER, Unit2_from INTEGER, Unit2_to INTEGER,
  ShortName_en TEXT, ShortName_it TEXT, FullName_en TEXT, FullName_it TEXT);
INSERT INTO Units VALUES('NRGI_2002_CO','air_chiller',0,1,0,'EUROVENT','NRGI.jpg',180,260,NULL,NULL,'NRGI','NRGI','NRGI - inverter air-cooled chiller','NRGI - refrigeratore inverter condensato ad aria'),
('NGW_2410_HP','water_heatpump',0,1,0,'EUROVENT','NGW.jpg',35,60,40,70,'NGW','NGW','NGW - water-to-water heat pump','NGW - pompa di calore acqua-acqua'),
('FCZ','fan_coil',0,1,0,'','FCZ.jpg',1,5,1,6,'FCZ','FCZ','FCZ - fan coil','FCZ - ventilconvettore'),
('DRC','dry_cooler',0,1,0,'','DRC.jpg',20,80,NULL,NULL,'DRC','DRC','DRC - dry cooler','DRC - dry cooler'),
('RCN','remote_condenser',0,1,0,'','RCN.jpg',20,80,NULL,NULL,'RCN','RCN','RCN - remote condenser','RCN - condensatore remoto'),
('NRL_OLD_CO','air_chiller',1,0,1,'','NRL.jpg',50,90,NULL,NULL,'NRL','NRL','NRL - air-cooled chiller (out of production)','NRL - refrigeratore (fuori produzione)');
CREATE TABLE Catalogs(Catalog TEXT, Language TEXT, Description TEXT);
INSERT INTO Catalogs VALUES('EU','en','Europe'),('EU','it','Europa'),('IT','it','Italia'),('IT','en','Italy');
CREATE TABLE CatalogsUnits(Code TEXT, Catalog TEXT);
INSERT INTO CatalogsUnits VALUES('NRGI_2002_CO','EU'),('NRGI_2002_CO','IT'),('NGW_2410_HP','EU'),('NGW_2410_HP','IT'),
('FCZ','EU'),('FCZ','IT'),('DRC','EU'),('RCN','EU'),('NRL_OLD_CO','IT');
CREATE TABLE Labels(Code TEXT, Lang TEXT, Description TEXT);
INSERT INTO Labels VALUES('inverter','en','Inverter'),('inverter','it','Inverter'),('heatpump','en','Heat pump'),('heatpump','it','Pompa di calore');
CREATE TABLE Symbols(Code TEXT, Lang TEXT, Description TEXT);
INSERT INTO Symbols VALUES('R32','en','Refrigerant R32'),('R32','it','Refrigerante R32'),('R410A','en','Refrigerant R410A'),('R410A','it','Refrigerante R410A');
CREATE TABLE SymbolsXRef(unitCode TEXT, symbolCode TEXT);
INSERT INTO SymbolsXRef VALUES('NRGI_2002_CO','R32'),('NRGI_2002_CO','inverter'),('NGW_2410_HP','R410A'),('NGW_2410_HP','heatpump');

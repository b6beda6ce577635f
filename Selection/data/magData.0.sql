-- magData.0.edb (DB_CATALOG, attached as aunits / magData0): the catalogue of units.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE Families(Family TEXT PRIMARY KEY, Color TEXT, SortBy INTEGER, Desc_en TEXT, Desc_it TEXT, Desc_de TEXT, Desc_es TEXT, Desc_fr TEXT, Desc_nl TEXT, Desc_pl TEXT, Desc_ru TEXT, Desc_ko TEXT, Desc_pt TEXT);
INSERT INTO Families(Family, Color, SortBy, Desc_en, Desc_it) VALUES('chiller_air','#3888C2',1,'Air-cooled chillers and heat pumps','Refrigeratori e pompe di calore condensati ad aria'),
('chiller_water','#1D589A',2,'Water-cooled chillers and heat pumps','Refrigeratori e pompe di calore condensati ad acqua'),
('air_handling','#E26358',3,'Fan coils','Ventilconvettori'),
('other','#EF950E',4,'Dry coolers and remote condensers','Dry cooler e condensatori remoti');
CREATE TABLE SubTypes(SubType TEXT PRIMARY KEY, Family TEXT, Desc_en TEXT, Desc_it TEXT, Desc_de TEXT, Desc_es TEXT, Desc_fr TEXT, Desc_nl TEXT, Desc_pl TEXT, Desc_ru TEXT, Desc_ko TEXT, Desc_pt TEXT);
INSERT INTO SubTypes(SubType, Family, Desc_en, Desc_it) VALUES('air_chiller','chiller_air','Air-cooled chillers','Refrigeratori condensati ad aria'),
('air_heatpump','chiller_air','Air-to-water heat pumps','Pompe di calore aria-acqua'),
('water_heatpump','chiller_water','Water-to-water heat pumps','Pompe di calore acqua-acqua'),
('fancoil','air_handling','Fan coils','Ventilconvettori'),
('dry_cooler','other','Dry coolers','Dry cooler'),
('remote_condenser','other','Remote condensers','Condensatori remoti');
-- Certifications: names separated by ';'. Unit1_from/to: cooling capacity range (W), Unit2_from/to: heating capacity range, read by the searches.
CREATE TABLE Units(Code TEXT PRIMARY KEY, SubType TEXT, isObsolete INTEGER, isSelectable INTEGER, isOOP INTEGER,
  Certifications TEXT, Image TEXT, Unit1_from INTEGER, Unit1_to INTEGER, Unit2_from INTEGER, Unit2_to INTEGER,
  ShortName_en TEXT, ShortName_it TEXT, FullName_en TEXT, FullName_it TEXT,
  FullName_de TEXT, FullName_es TEXT, FullName_fr TEXT, FullName_nl TEXT, FullName_pl TEXT, FullName_ru TEXT, FullName_ko TEXT, FullName_pt TEXT);
INSERT INTO Units(Code, SubType, isObsolete, isSelectable, isOOP, Certifications, Image, Unit1_from, Unit1_to, Unit2_from, Unit2_to,
  ShortName_en, ShortName_it, FullName_en, FullName_it) VALUES('NRGI_2002_CO','air_chiller',0,1,0,'EUROVENT','NRGI.jpg',180,260,NULL,NULL,'NRGI','NRGI','NRGI - inverter air-cooled chiller','NRGI - refrigeratore inverter condensato ad aria'),
('NGW_2410_HP','water_heatpump',0,1,0,'EUROVENT','NGW.jpg',35000,60000,40000,70000,'NGW','NGW','NGW - water-to-water heat pump','NGW - pompa di calore acqua-acqua'),
('FCZ','fancoil',0,1,0,'','FCZ.jpg',1,5,1,6,'FCZ','FCZ','FCZ - fan coil','FCZ - ventilconvettore'),
('NRL_OLD_CO','air_chiller',1,0,1,'','NRL.jpg',50,90,NULL,NULL,'NRL','NRL','NRL - air-cooled chiller (out of production)','NRL - refrigeratore (fuori produzione)');
CREATE TABLE Catalogs(Catalog TEXT, Language TEXT, Description TEXT);
INSERT INTO Catalogs VALUES('CAT_50HZ','en','Europe'),('CAT_50HZ','it','Europa'),('CAT_50HZ_UE','en','European Union'),('CAT_50HZ_UE','it','Unione Europea'),
('CAT_60HZ_NA','en','North America'),('CAT_60HZ_NA','it','Nord America');
CREATE TABLE CatalogsUnits(Code TEXT, Catalog TEXT);
INSERT INTO CatalogsUnits VALUES('NRGI_2002_CO','CAT_50HZ'),('NRGI_2002_CO','CAT_50HZ_UE'),('NGW_2410_HP','CAT_50HZ'),('NGW_2410_HP','CAT_50HZ_UE'),
('FCZ','CAT_50HZ'),('FCZ','CAT_50HZ_UE'),('NRL_OLD_CO','CAT_50HZ_UE');
CREATE TABLE Labels(Code TEXT, Lang TEXT, Description TEXT);
INSERT INTO Labels VALUES('inverter','en','Inverter'),('inverter','it','Inverter'),('heatpump','en','Heat pump'),('heatpump','it','Pompa di calore');
CREATE TABLE Symbols(Code TEXT, Lang TEXT, Description TEXT);
INSERT INTO Symbols VALUES('R32','en','Refrigerant R32'),('R32','it','Refrigerante R32'),('R410A','en','Refrigerant R410A'),('R410A','it','Refrigerante R410A');
CREATE TABLE SymbolsXRef(unitCode TEXT, symbolCode TEXT);
INSERT INTO SymbolsXRef VALUES('NRGI_2002_CO','R32'),('NRGI_2002_CO','inverter'),('NGW_2410_HP','gas-R410A'),('NGW_2410_HP','mode-cooling-and-heating');
-- part-models-a1: BSM_1501_60HZ_CO, an air-cooled chiller of the 60 Hz catalogue, two sizes.
INSERT INTO Units(Code, SubType, isObsolete, isSelectable, isOOP, Certifications, Image, Unit1_from, Unit1_to, Unit2_from, Unit2_to,
  ShortName_en, ShortName_it, FullName_en, FullName_it) VALUES('BSM_1501_60HZ_CO','air_chiller',0,1,0,'AHRI','BSM.jpg',35,60,NULL,NULL,'BSM','BSM','BSM - air-cooled chiller','BSM - refrigeratore condensato ad aria');
INSERT INTO CatalogsUnits VALUES('BSM_1501_60HZ_CO','CAT_60HZ_NA');
-- part-t-fcdcrc: the dry-cooler and remote-condenser families of magData.7 (the screens name their models after the unit code).
INSERT INTO Units(Code, SubType, isObsolete, isSelectable, isOOP, Certifications, Image, Unit1_from, Unit1_to, Unit2_from, Unit2_to,
  ShortName_en, ShortName_it, FullName_en, FullName_it) VALUES('WDR','dry_cooler',0,1,0,'','WDR.jpg',60,140,NULL,NULL,'WDR','WDR','WDR - dry cooler','WDR - dry cooler'),
('CDR','remote_condenser',0,1,0,'','CDR.jpg',80,160,NULL,NULL,'CDR','CDR','CDR - remote condenser','CDR - condensatore remoto');
INSERT INTO CatalogsUnits VALUES('WDR','CAT_50HZ'),('CDR','CAT_50HZ');
-- NRGI_2002_CO found by the search by features: its cooling range in W (as the search compares it) and its cooling-only mode.
UPDATE Units SET Unit1_from = Unit1_from * 1000, Unit1_to = Unit1_to * 1000 WHERE Code = 'NRGI_2002_CO';
INSERT INTO SymbolsXRef VALUES('NRGI_2002_CO','mode-cooling-only');
-- NRGI_2002_HP, the inverter air-to-water heat pump, sizes 0800 and 1000 (capacity ranges in W).
INSERT INTO Units(Code, SubType, isObsolete, isSelectable, isOOP, Certifications, Image, Unit1_from, Unit1_to, Unit2_from, Unit2_to,
  ShortName_en, ShortName_it, FullName_en, FullName_it) VALUES('NRGI_2002_HP','air_heatpump',0,1,0,'EUROVENT','NRGI.jpg',170000,250000,190000,270000,'NRGI H','NRGI H','NRGI H - inverter air-to-water heat pump','NRGI H - pompa di calore inverter aria-acqua');
INSERT INTO CatalogsUnits VALUES('NRGI_2002_HP','CAT_50HZ'),('NRGI_2002_HP','CAT_50HZ_UE');
INSERT INTO SymbolsXRef VALUES('NRGI_2002_HP','mode-cooling-and-heating');
-- CPS_2007_UP, a multifunction unit (cooling, heating and domestic hot water by its booster), sizes 0150 and 0200 (W).
INSERT INTO SubTypes(SubType, Family, Desc_en, Desc_it) VALUES('air_multifunction','chiller_air','Air-cooled multifunction units','Unità polivalenti condensate ad aria');
INSERT INTO Units(Code, SubType, isObsolete, isSelectable, isOOP, Certifications, Image, Unit1_from, Unit1_to, Unit2_from, Unit2_to,
  ShortName_en, ShortName_it, FullName_en, FullName_it) VALUES('CPS_2007_UP','air_multifunction',0,1,0,'','CPS.jpg',140000,200000,150000,220000,'CPS','CPS','CPS - multifunction unit with booster','CPS - unità polivalente con booster');
INSERT INTO CatalogsUnits VALUES('CPS_2007_UP','CAT_50HZ'),('CPS_2007_UP','CAT_50HZ_UE');
-- The heat recovery unit REPURO and the chilled beam EHT_2003 (their models in magData.3 and magData.4), reached by search.
INSERT INTO SubTypes(SubType, Family, Desc_en, Desc_it) VALUES('recup','air_handling','Heat recovery units','Recuperatori di calore'),('chilledbeam','air_handling','Chilled beams','Travi fredde');
INSERT INTO Units(Code, SubType, isObsolete, isSelectable, isOOP, Certifications, Image, Unit1_from, Unit1_to, Unit2_from, Unit2_to,
  ShortName_en, ShortName_it, FullName_en, FullName_it) VALUES('REPURO','recup',0,1,0,'','REPURO.jpg',NULL,NULL,NULL,NULL,'REPURO','REPURO','REPURO - heat recovery unit','REPURO - recuperatore di calore'),
('EHT_2003','chilledbeam',0,1,0,'','EHT.jpg',NULL,NULL,NULL,NULL,'EHT','EHT','EHT - chilled beam','EHT - trave fredda');
INSERT INTO CatalogsUnits VALUES('REPURO','CAT_50HZ'),('REPURO','CAT_50HZ_UE'),('EHT_2003','CAT_50HZ'),('EHT_2003','CAT_50HZ_UE');

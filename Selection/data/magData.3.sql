-- magData.3.edb (ConfigHelpers.DB_CONFIG): the configurator.
-- Config: "key|option:option ..." (options of a key have one length); a commercial code is Name + one option of each key.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE ConfigDefinition(Code TEXT, Name TEXT, Selectable INTEGER, Config TEXT, Finders TEXT, Rate_Keys TEXT, OldSynth_Ref TEXT, NoD_Keys TEXT);
INSERT INTO ConfigDefinition VALUES('NRGI_2002_CO','NRGI',1,'size|0800:1000 model|0 version|A:E fan_group|0:M plumbing|00:P1:P2 heat_recovery|°:D','','plumbing','',''),
('NGW_2410_HP','NGW',1,'size|0150:0200 model|S pump_user|00:U1 pump_geo|00:G1 heat_recovery|°:D application|°:H','','pump_user pump_geo','','');
-- Default: one option per key joined by '_', '#' stands for the size.
CREATE TABLE ConfigSizes(Code TEXT, Size TEXT, Hide INTEGER, Selectable INTEGER, "Default" TEXT);
INSERT INTO ConfigSizes VALUES('NRGI_2002_CO','0800',0,1,'#_0_A_0_00_°'),('NRGI_2002_CO','1000',0,1,'#_0_A_0_00_°'),
('NGW_2410_HP','0150',0,1,'#_S_00_00_°_°'),('NGW_2410_HP','0200',0,1,'#_S_00_00_°_°');
CREATE TABLE ConfigPairs(Code TEXT, Size TEXT, Pair TEXT, Type INTEGER, Message TEXT);
INSERT INTO ConfigPairs VALUES('NRGI_2002_CO','%','fan_group=M&version=E',0,'Pair_NotAvailable');
CREATE TABLE ConfigLabels(Lang TEXT, Code TEXT, Text TEXT);
INSERT INTO ConfigLabels VALUES('en','version-A','High efficiency'),('en','version-E','Low noise, high efficiency'),('it','version-A','Alta efficienza'),('it','version-E','Silenziata alta efficienza');
CREATE TABLE FeatureDefinition(Code TEXT, Feature TEXT, Value TEXT);
CREATE TABLE FeatureLabels(Code TEXT, Lang TEXT, Text TEXT);
INSERT INTO FeatureLabels VALUES('FCZ#','en','Fan coil'),('FCZ#','it','Ventilconvettore');
CREATE TABLE FilterList(UnitMatch TEXT);
CREATE TABLE FilterList_2Level(UnitMatch TEXT, SizeMatch TEXT, Show INTEGER);
CREATE TABLE ConfigGenericModel(Code TEXT, GenericModel TEXT, Rules TEXT);
CREATE TABLE AccexDefinition(accID TEXT, accName TEXT, UnitCode TEXT, ComCode TEXT, NI INTEGER, NIinstalled INTEGER, quantity INTEGER, required INTEGER,
  family TEXT, radioTag TEXT, settable INTEGER, factoryInstalled INTEGER, multipack INTEGER, preassembled INTEGER);
INSERT INTO AccexDefinition VALUES('AVX','AVX','NRGI_2002_CO','NRGI%',0,0,1,0,'antivibration','',1,0,0,0);
CREATE TABLE AccexLabels(accID TEXT, lang TEXT, Description TEXT, SortBy INTEGER);
INSERT INTO AccexLabels VALUES('AVX','en','Spring anti-vibration mounts',NULL),('AVX','it','Antivibranti a molla',NULL),('header_antivibration','en','Anti-vibration',1);
CREATE TABLE AccexPairs(accName TEXT, ComCode TEXT, Pair TEXT, Rule TEXT);
-- part-config: columns the configurator reads (labels by key and option, OnlyIF; the user of a size filter), pair rules
-- written as the engine parses them ("key:value" conditions, "+"/"-" required/forbidden parts), and the chilled beam.
ALTER TABLE ConfigLabels ADD COLUMN Item TEXT;
ALTER TABLE ConfigLabels ADD COLUMN Option TEXT;
ALTER TABLE ConfigLabels ADD COLUMN OnlyIF TEXT;
ALTER TABLE FilterList_2Level ADD COLUMN WhichUser TEXT;
UPDATE ConfigPairs SET Pair = 'fan_group:M -version:E' WHERE Pair = 'fan_group=M&version=E';
INSERT INTO ConfigDefinition VALUES('EHT_2003','EHT',1,'size|20 length|09:12:15:18:21:24:27:30 rod_size|A:B:C:D:E','','','','');
INSERT INTO ConfigSizes VALUES('EHT_2003','20',0,1,'#_12_A');
INSERT INTO ConfigPairs VALUES('EHT_2003','20','length:09 -rod_size:D',0,'');
INSERT INTO ConfigLabels(Lang, Code, Item, Option, OnlyIF, Text) VALUES('en','EHT_2003','length','12','','1.2 m'),('en','EHT_2003','rod_size','D','','10 + 5 mm');
INSERT INTO ConfigGenericModel VALUES('EHT_2003','EHT_LONG','length >= 21'),('EHT_2003','EHT_SHORT',NULL);
-- The older configurator (zentaVio.ConfigEngine): sizes apart from Config, one default character per key, Finders given.
INSERT INTO ConfigDefinition VALUES('ANL_1_CO','ANL',1,'model|°:L heat_recovery|°:D application|°:Y:Z plumbing|°:N:Q power_supply|°:M version|°:P','# # # # # #','','','');
INSERT INTO ConfigSizes VALUES('ANL_1_CO','020',0,1,'°°°°°°'),('ANL_1_CO','025',0,1,'°°°°°°');
INSERT INTO ConfigPairs VALUES('ANL_1_CO','025','heat_recovery:D -plumbing:Q',0,'');
-- A version label with a second text for units with heat recovery D and plumbing N (OnlyIF: '.' any option).
INSERT INTO ConfigLabels(Lang, Code, Item, Option, OnlyIF, Text) VALUES('en','ANL_1_CO','version','°','','Standard'),('en','ANL_1_CO','version','°','#.D.N..','Recovery, plumbing N');
-- Rate_Keys (one mark per key) selects the legacy price lookup on old_rates; these units are priced by the rates rows.
UPDATE ConfigDefinition SET Rate_Keys = '' WHERE Code IN ('NRGI_2002_CO','NGW_2410_HP');
-- part-models-a1: BSM_1501_60HZ_CO (sizes 150 and 200; version E has no catalogue rows).
INSERT INTO ConfigDefinition VALUES('BSM_1501_60HZ_CO','BSM',1,'size|150:200 model|0 version|A:E fan_group|°:J plumbing|00:P1 heat_recovery|°:D application|°:Y','','','','');
INSERT INTO ConfigSizes VALUES('BSM_1501_60HZ_CO','150',0,1,'#_0_A_°_00_°_°'),('BSM_1501_60HZ_CO','200',0,1,'#_0_A_°_00_°_°');
-- A 60 Hz water-to-water family (WWM_1709_60HZ_CO), two sizes: rated without the energy table.
INSERT INTO ConfigDefinition VALUES('WWM_1709_60HZ_CO','WWM',1,'size|0050:0060 model|1:2 power_supply|°:6 hydro_kit|°:P power_connection|°:S','','','','');
INSERT INTO ConfigSizes VALUES('WWM_1709_60HZ_CO','0050',0,1,'#_1_°_°_°'),('WWM_1709_60HZ_CO','0060',0,1,'#_1_°_°_°');
-- A 60 Hz water-to-water heat pump reversing on the refrigerant side (WWMG_2510_60HZ_HP), one size.
INSERT INTO ConfigDefinition VALUES('WWMG_2510_60HZ_HP','WWMG',1,'size|0050 model|1 power_supply|°:6 hydro_kit|°:P power_connection|°:S','','','','');
INSERT INTO ConfigSizes VALUES('WWMG_2510_60HZ_HP','0050',0,1,'#_1_°_°_°');
-- The heat recovery unit REPURO, sizes 100 and 170.
INSERT INTO ConfigDefinition VALUES('REPURO','REP',1,'size|100:170','','','','');
INSERT INTO ConfigSizes VALUES('REPURO','100',0,1,'#'),('REPURO','170',0,1,'#');
-- NRGI_2002_CO's nominal tables by size; the AVX accessory's price and its price fitted in the factory (NI and
-- NIinstalled, as the accessory list reads them).
UPDATE ConfigDefinition SET NoD_Keys = 'size' WHERE Code = 'NRGI_2002_CO';
UPDATE AccexDefinition SET NI = 380, NIinstalled = 400 WHERE accID = 'AVX';
-- NGW_2410_HP's AVN accessory has no price (NULL NI and NIinstalled, as the list reads an accessory with no rate row).
INSERT INTO AccexDefinition VALUES('AVN','AVN','NGW_2410_HP','NGW%',NULL,NULL,1,0,'antivibration','',1,0,0,0);
-- NRGI_2002_HP (NRGH, model H), sizes 0800 and 1000, with or without the P1 pump.
INSERT INTO ConfigDefinition VALUES('NRGI_2002_HP','NRGH',1,'size|0800:1000 model|H version|A fan_group|0 plumbing|00:P1 heat_recovery|°','','','','size');
INSERT INTO ConfigSizes VALUES('NRGI_2002_HP','0800',0,1,'#_H_A_0_00_°'),('NRGI_2002_HP','1000',0,1,'#_H_A_0_00_°');
-- CPS_2007_UP (CPS), sizes 0150 and 0200, its recovery loop with the R1 pump.
INSERT INTO ConfigDefinition VALUES('CPS_2007_UP','CPS',1,'size|0150:0200 fan_group|°:J plumbing|00 rec_plumbing|R1 coil|°','','','','');
INSERT INTO ConfigSizes VALUES('CPS_2007_UP','0150',0,1,'#_°_00_R1_°'),('CPS_2007_UP','0200',0,1,'#_°_00_R1_°');
-- WRL_1_CL (WRL), one size, with the application "Z" that has no thermostatic valve of its own.
INSERT INTO ConfigDefinition VALUES('WRL_1_CL','WRL',1,'size|0200 application|°:Y:Z heat_recovery|°:D','','','','');
INSERT INTO ConfigSizes VALUES('WRL_1_CL','0200',0,1,'#_°_°');
-- WSH_HP (WSH), one size, in the standard and the low-noise version.
INSERT INTO ConfigDefinition VALUES('WSH_HP','WSH',1,'size|0500 version|°:L application|°','','','','');
INSERT INTO ConfigSizes VALUES('WSH_HP','0500',0,1,'#_°_°');
-- CL_HP (CL), one size, standard version, no pump.
INSERT INTO ConfigDefinition VALUES('CL_HP','CL',1,'size|100 version|° plumbing|00 application|°','','','','');
INSERT INTO ConfigSizes VALUES('CL_HP','100',0,1,'#_°_00_°');
-- NRB_1412_HP (NRB, model H), size 2600, version E, no pump.
INSERT INTO ConfigDefinition VALUES('NRB_1412_HP','NRB',1,'size|2600 model|H version|E fan_group|0 plumbing|00 heat_recovery|°','','','','');
INSERT INTO ConfigSizes VALUES('NRB_1412_HP','2600',0,1,'#_H_E_0_00_°');

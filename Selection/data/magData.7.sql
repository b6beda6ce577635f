-- magData.7.edb (DB_GULLIVER): dry coolers (isDry 1) and remote condensers (isDry 0).
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE unit_definitions(UnitCode TEXT, UnitFamily TEXT, FanFamily TEXT, FanSize INTEGER, FanNumber INTEGER, CoilRows INTEGER, Refrigerant TEXT,
  installation INTEGER, isDry INTEGER, k_air REAL, energyLabel TEXT, height_H INTEGER, width_H INTEGER, length_H INTEGER, height_V INTEGER,
  width_V INTEGER, length_V INTEGER, weight REAL);
INSERT INTO unit_definitions VALUES('DRC0631','DRC','AX630',630,1,3,'',0,1,1.0,'B',1150,1250,2100,1450,1250,2100,210),
('DRC0632','DRC','AX630',630,2,3,'',0,1,1.0,'B',1150,1250,3900,1450,1250,3900,380),
('RCN0631','RCN','AX630',630,1,2,'R410A',0,0,1.0,'B',1150,1250,2100,1450,1250,2100,180),
('RCN0632','RCN','AX630',630,2,2,'R410A',0,0,1.0,'B',1150,1250,3900,1450,1250,3900,330);
CREATE TABLE fan_electricals(FanCode TEXT, Size INTEGER, volt INTEGER, hertz INTEGER, phases INTEGER, Neutral INTEGER, nominalAbsorbedPower REAL, nominalCurrent REAL);
INSERT INTO fan_electricals VALUES('AX630',630,400,50,3,0,0.78,1.45);
CREATE TABLE fan_performances(FanCode TEXT, Size INTEGER, Speed INTEGER, soundSafeCoefficient REAL, unitSizeSound REAL, c0 REAL, c1 REAL, c2 REAL, c3 REAL);
INSERT INTO fan_performances VALUES('AX630',630,900,1.0,82.0,120,-0.002,-0.0000008,0),('AX630',630,680,1.0,76.0,70,-0.0015,-0.0000009,0);
CREATE TABLE coil_matches(UnitCode TEXT, FanNumber INTEGER, FanSize INTEGER, PaintedCoil INTEGER, CoilRows INTEGER, coilCode TEXT);
INSERT INTO coil_matches VALUES('DRC',1,630,0,3,'C3R1'),('DRC',2,630,0,3,'C3R2'),('RCN',1,630,0,2,'C2R1'),('RCN',2,630,0,2,'C2R2');
CREATE TABLE coil_performances(coilCode TEXT, coilDescription TEXT, connectionType TEXT, extDim REAL, intDim REAL, finsSpacing REAL, internalVolume REAL,
  pipesLength REAL, pipesSpacing REAL, pipesThickness REAL, rowsSpacing REAL, H_coil REAL, N_coil INTEGER);
INSERT INTO coil_performances VALUES('C3R1','3 rows 1 fan','1 1/2"',9.52,8.8,2.1,11.5,1.9,25,0.36,21.65,1.1,40),('C3R2','3 rows 2 fans','2"',9.52,8.8,2.1,22.8,3.7,25,0.36,21.65,1.1,40),
('C2R1','2 rows 1 fan','7/8"',9.52,8.8,2.1,7.6,1.9,25,0.36,21.65,1.1,40),('C2R2','2 rows 2 fans','1 1/8"',9.52,8.8,2.1,15.1,3.7,25,0.36,21.65,1.1,40);
CREATE TABLE oxyvap(UnitFamily TEXT, FanNumber INTEGER, checkAirFlow REAL, area REAL);
INSERT INTO oxyvap VALUES('DRC',1,9000,1.8),('DRC',2,18000,3.6);
CREATE TABLE rates(UnitCode TEXT, keyTo TEXT, Rate REAL, HideFromList INTEGER);
INSERT INTO rates VALUES('DRC0631','',6100,0),('DRC0632','',9800,0),('RCN0631','',5400,0),('RCN0632','',8700,0),('DRC0631','OXY',900,0);
CREATE TABLE accex_localizations(Lang TEXT, code TEXT, description TEXT);
INSERT INTO accex_localizations VALUES('en','OXY','Adiabatic pre-cooling'),('it','OXY','Pre-raffreddamento adiabatico');
-- part-config: the tables again with the columns and types the RCDCSelector loaders read (integers where the code
-- casts to long), for families named as their model classes (Selection.dry_cooler.WDR, Selection.remote_condenser.CDR);
-- refrigerant codes as Calculator.ConvertGasType writes them ('°' water and others, 'X' R410A).
DROP TABLE unit_definitions;
CREATE TABLE unit_definitions(UnitCode TEXT, UnitFamily TEXT, FanFamily TEXT, FanSize INTEGER, FanNumber INTEGER, CoilRows INTEGER, Refrigerant TEXT,
  installation INTEGER, isDry INTEGER, k_air REAL, energyLabel TEXT, height_H INTEGER, width_H INTEGER, length_H INTEGER, height_V INTEGER,
  width_V INTEGER, length_V INTEGER, weight INTEGER);
INSERT INTO unit_definitions VALUES('WDR0821','WDR','AX800',800,2,4,'°',0,1,1.0,'B',1350,1250,4100,1600,1250,4100,480),
('WDR0831','WDR','AX800',800,3,4,'°',0,1,1.0,'B',1350,1250,5950,1600,1250,5950,690),
('CDR0821','CDR','AX800',800,2,3,'X',0,0,1.0,'B',1350,1250,4100,1600,1250,4100,430),
('CDR0831','CDR','AX800',800,3,3,'X',0,0,1.0,'B',1350,1250,5950,1600,1250,5950,620);
DROP TABLE fan_electricals;
CREATE TABLE fan_electricals(FanCode TEXT, Size INTEGER, volt INTEGER, hertz INTEGER, phases INTEGER, Neutral INTEGER, soundSafeCoefficient REAL,
  nominalAbsorbedPower REAL, nominalCurrent REAL, AP_0 REAL, AP_1 REAL, AP_2 REAL, AP_3 REAL, CU_0 REAL, CU_1 REAL, CU_2 REAL, CU_3 REAL,
  SP_0 REAL, SP_1 REAL, SP_2 REAL, SP_3 REAL);
INSERT INTO fan_electricals VALUES('AX800',800,400,50,3,0,1.0,1900,3.4,0,0,0,1850,0,0,0,3.3,0,0,0.02,62);
-- polynomial0..3: fan pressure (Pa) against air flow per fan (m3/h), highest power first.
DROP TABLE fan_performances;
CREATE TABLE fan_performances(FanCode TEXT, Size INTEGER, Speed INTEGER, polynomial0 REAL, polynomial1 REAL, polynomial2 REAL, polynomial3 REAL);
INSERT INTO fan_performances VALUES('AX800',800,900,0,-0.0000006,0,150);
DROP TABLE coil_matches;
CREATE TABLE coil_matches(UnitCode TEXT, FanNumber INTEGER, FanSize INTEGER, PaintedCoil INTEGER, CoilRows INTEGER, coilCode TEXT);
INSERT INTO coil_matches VALUES('WDR',2,800,0,4,'W4R2'),('WDR',3,800,0,4,'W4R3'),('CDR',2,800,0,3,'C3R2'),('CDR',3,800,0,3,'C3R3');
-- Lengths in mm; polynomial0..3: coil air pressure drop (Pa) against face velocity (m/s), highest power first.
DROP TABLE coil_performances;
CREATE TABLE coil_performances(coilCode TEXT, coilDescription TEXT, connectionType INTEGER, N_coil INTEGER, H_coil REAL, unitSizeSound INTEGER,
  pipesSpacing INTEGER, rowsSpacing REAL, extDim REAL, intDim REAL, pipesThickness REAL, finsSpacing REAL, pipesLength INTEGER, internalVolume REAL,
  polynomial0 REAL, polynomial1 REAL, polynomial2 REAL, polynomial3 REAL);
INSERT INTO coil_performances VALUES('W4R2','4 rows, fins {0}/10 mm, {1} feeders',0,1,1250,1500,25,21.65,10,9.2,0.4,2.1,3700,38.5,0,25,0,0),
('W4R3','4 rows, fins {0}/10 mm, {1} feeders',0,1,1250,1500,25,21.65,10,9.2,0.4,2.1,5550,57.8,0,25,0,0),
('C3R2','3 rows, fins {0}/10 mm, {1} feeders',0,1,1250,1500,25,21.65,10,9.2,0.4,2.1,3700,28.9,0,20,0,0),
('C3R3','3 rows, fins {0}/10 mm, {1} feeders',0,1,1250,1500,25,21.65,10,9.2,0.4,2.1,5550,43.3,0,20,0,0);
DROP TABLE oxyvap;
CREATE TABLE oxyvap(UnitFamily TEXT, FanNumber INTEGER, checkAirFlow INTEGER, area REAL);
INSERT INTO oxyvap VALUES('WDR',2,26000,4.6),('WDR',3,39000,6.9);
INSERT INTO rates VALUES('WDR0821','',9800,0),('WDR0831','',13200,0),('CDR0821','',8900,0),('CDR0831','',12100,0),('WDR0821','PC',650,0),('WDR0821','OM',0,1);
-- part-t-fcdcrc: the names of the accessories WDR0821 prices (the screens list them by these).
INSERT INTO accex_localizations VALUES('en','PC','Painted fins'),('it','PC','Alette preverniciate'),('en','OM','Horizontal mounting'),('it','OM','Montaggio orizzontale');

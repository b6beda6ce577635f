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

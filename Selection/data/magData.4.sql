-- magData.4.edb (DB_CHILLER): chiller and heat pump data.
-- Code/Size/Version rows are found by Generic.FindUnit: Version holds a LIKE pattern matched by the load pattern.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE Performances(Code TEXT, Size TEXT, Version TEXT, Mode TEXT, Capacity REAL, Power REAL, Current REAL);
INSERT INTO Performances VALUES('NRGI_2002_CO','0800','A','cooling',201500,62100,112.4),('NRGI_2002_CO','1000','A','cooling',243800,76900,138.2),
('NGW_2410_HP','0150','%','cooling',41.2,8.6,16.1),('NGW_2410_HP','0150','%','heating',48.9,11.2,20.3),
('NGW_2410_HP','0200','%','cooling',55.7,11.8,21.9),('NGW_2410_HP','0200','%','heating',65.4,15.1,27.2);
-- Key 3: power supply (Value_0 volt, Value_1 Hz, Value_2 phases, Value_3 neutral, Value_4 protection);
-- key 70: gas (sp 0) and oil (sp 1) charge per circuit; key 10: capsule performances by sp.
CREATE TABLE Generic(Code TEXT, Size TEXT, Version TEXT, Key TEXT, sp TEXT, Value_0 REAL, Value_1 REAL, Value_2 REAL, Value_3 REAL,
  Value_4 REAL, Value_5 REAL, Value_6 REAL, Value_7 REAL, Value_8 REAL, Value_9 REAL);
INSERT INTO Generic VALUES('NRGI_2002_CO','0800','%','3','0',400,50,3,0,0,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_CO','1000','%','3','0',400,50,3,0,0,NULL,NULL,NULL,NULL,NULL),
('NRGI_2002_CO','0800','%','70','0',14.5,14.5,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_CO','1000','%','70','0',17.0,17.0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('NRGI_2002_CO','0800','%','70','1',6.2,6.2,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_CO','1000','%','70','1',6.8,6.8,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('NRGI_2002_CO','0800','%','0','0',0.93,0.88,0.81,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_CO','1000','%','0','0',0.94,0.89,0.82,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('NGW_2410_HP','0150','%','3','0',400,50,3,1,0,NULL,NULL,NULL,NULL,NULL),('NGW_2410_HP','0200','%','3','0',400,50,3,1,0,NULL,NULL,NULL,NULL,NULL),
('NGW_2410_HP','0150','%','70','0',3.9,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NGW_2410_HP','0200','%','70','0',5.1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
CREATE TABLE Fans(Code TEXT, Size TEXT, Version TEXT, Mode TEXT, Driver INTEGER, Type INTEGER, Number INTEGER, Flow REAL, Power REAL, PlatePower REAL, AvailablePressure REAL);
INSERT INTO Fans VALUES('NRGI_2002_CO','0800','%','cooling',1,0,4,62000,1.9,2.2,0),('NRGI_2002_CO','1000','%','cooling',1,0,5,77500,1.9,2.2,0);
CREATE TABLE Exchangers(Code TEXT, Size TEXT, Version TEXT, IsCondenser INTEGER, Type INTEGER, Number INTEGER, ConnectionsType INTEGER,
  ConnectionsIn TEXT, ConnectionsOut TEXT, Content REAL, MinFlow REAL, MaxFlow REAL, Kcoefficient REAL, Kcoefficient2 REAL,
  ExpansionNumber INTEGER, ExpansionCapacity REAL, TankNumber INTEGER, TankCapacity REAL);
INSERT INTO Exchangers VALUES('NRGI_2002_CO','0800','%',0,0,1,1,'3"','3"',18.5,17300,57600,8.6,0,1,24,0,0),('NRGI_2002_CO','1000','%',0,0,1,1,'3"','3"',22.0,20900,69800,7.9,0,1,24,0,0),
('NGW_2410_HP','0150','%',0,0,1,0,'1 1/2"','1 1/2"',3.1,3500,11900,21.3,24.1,0,0,0,0),('NGW_2410_HP','0150','%',1,0,1,0,'1 1/2"','1 1/2"',3.1,4200,14300,20.2,22.8,0,0,0,0),
('NGW_2410_HP','0200','%',0,0,1,0,'2"','2"',4.2,4800,16000,18.4,20.9,0,0,0,0),('NGW_2410_HP','0200','%',1,0,1,0,'2"','2"',4.2,5700,19200,17.6,19.7,0,0,0,0);
CREATE TABLE CoolingCircuits(Code TEXT, Size TEXT, Version TEXT, CompressorDriver INTEGER, CompressorType INTEGER, CompressorNumber INTEGER,
  OnOffMaximumPower REAL, InverterMaximumPower REAL, CircuitNumber INTEGER, CompressorEfficiency REAL, GasType INTEGER);
INSERT INTO CoolingCircuits VALUES('NRGI_2002_CO','0800','%',1,0,4,0,72.0,2,0.03,0),('NRGI_2002_CO','1000','%',1,0,4,0,88.0,2,0.03,0),
('NGW_2410_HP','0150','%',0,0,1,13.5,0,1,0.03,0),('NGW_2410_HP','0200','%',0,0,2,9.2,0,1,0.03,0);
CREATE TABLE Currents(Code TEXT, Size TEXT, Version TEXT, FLA REAL, LRA REAL, MCA REAL, MOP REAL, SCCR REAL);
INSERT INTO Currents VALUES('NRGI_2002_CO','0800','%',148.0,148.0,166.0,200.0,10),('NRGI_2002_CO','1000','%',181.0,181.0,203.0,250.0,10),
('NGW_2410_HP','0150','%',31.0,118.0,35.0,50.0,10),('NGW_2410_HP','0200','%',42.0,146.0,47.0,63.0,10);
-- Wworking -1 marks the transport-kit dimensions.
CREATE TABLE SizeWeights(Code TEXT, Size TEXT, Version TEXT, Wempty REAL, Wworking REAL, A INTEGER, A1 INTEGER, A2 INTEGER, B INTEGER, B1 INTEGER, B2 INTEGER,
  C INTEGER, C1 INTEGER, C2 INTEGER, D INTEGER, E INTEGER, F INTEGER);
INSERT INTO SizeWeights VALUES('NRGI_2002_CO','0800','%',1850,1890,2450,0,0,2200,0,0,4750,0,0,0,0,0),('NRGI_2002_CO','1000','%',2150,2195,2450,0,0,2200,0,0,5950,0,0,0,0,0),
('NGW_2410_HP','0150','%',290,302,1400,0,0,800,0,0,1000,0,0,0,0,0),('NGW_2410_HP','0200','%',340,355,1400,0,0,800,0,0,1000,0,0,0,0,0);
CREATE TABLE SecurityAreas(Code TEXT, Size TEXT, Version TEXT, D TEXT, E TEXT, F TEXT, G TEXT, H TEXT, J TEXT, K TEXT, L TEXT);
INSERT INTO SecurityAreas VALUES('NRGI_2002_CO','0800','%',1500,1500,1500,1500,0,0,0,0),('NRGI_2002_CO','1000','%',1500,1500,1500,1500,0,0,0,0),
('NGW_2410_HP','0150','%',600,600,600,600,0,0,0,0),('NGW_2410_HP','0200','%',600,600,600,600,0,0,0,0);
CREATE TABLE SoundData(Code TEXT, Size TEXT, Version TEXT, Mode TEXT, Type TEXT, RefTemp1_IN REAL, RefTemp1_OUT REAL, RefTemp2_IN REAL, RefTemp2_OUT REAL,
  SoundPower REAL, SoundPressure REAL, SoundSpectrum_63 REAL, SoundSpectrum_125 REAL, SoundSpectrum_250 REAL, SoundSpectrum_500 REAL,
  SoundSpectrum_1000 REAL, SoundSpectrum_2000 REAL, SoundSpectrum_4000 REAL, SoundSpectrum_8000 REAL);
INSERT INTO SoundData VALUES('NRGI_2002_CO','0800','%','cooling','',35,NULL,1200,700,89.5,57.5,91.2,88.0,86.3,85.1,83.0,78.4,72.1,65.0),
('NRGI_2002_CO','1000','%','cooling','',35,NULL,1200,700,90.5,58.3,92.0,89.1,87.2,86.0,84.1,79.3,73.0,66.2),
('NGW_2410_HP','0150','%','cooling','',1500,1000,3000,3500,68.0,52.0,70.1,68.3,66.0,64.2,61.3,57.1,51.4,45.2),
('NGW_2410_HP','0200','%','cooling','',1500,1000,3000,3500,70.0,54.0,72.0,70.2,68.1,66.0,63.2,59.0,53.3,47.1);
CREATE TABLE Weights(Code TEXT, ComCode TEXT, Weight REAL);
INSERT INTO Weights VALUES('NRGI_2002_CO','NRGI_______P1_',85),('NRGI_2002_CO','NRGI_______P2_',110);
CREATE TABLE EuroventExceptionData(CommercialCode TEXT, Field TEXT, Key TEXT, Value TEXT);
INSERT INTO EuroventExceptionData VALUES('NRGI10000E%','size','C','6050');
CREATE TABLE Energy(Code TEXT, ComCode TEXT, MODENE TEXT, ETAS REAL, PDESIGN REAL, LABEL TEXT, VariableFLOW INTEGER, SourceVariableFLOW INTEGER);
INSERT INTO Energy VALUES('NRGI_2002_CO','NRGI%','F',198.0,201.5,'',0,0),('NGW_2410_HP','NGW%','MA',152.0,47.0,'A++',0,0),('NGW_2410_HP','NGW%','BA',185.0,50.1,'A+++',0,0);
-- Bivariate cubic: value_0 + value_1 x + value_2 y + value_3 x^2 + value_4 xy + value_5 y^2 + value_6 x^3 + value_7 x^2 y + value_8 x y^2 + value_9 y^3,
-- one row per unit, mode (cooling, heating, ...), type (capacity, absorbed) and step, valid where branch_min <= temperature <= branch_max.
CREATE TABLE Polynomial(code TEXT, size TEXT, model TEXT, version TEXT, mode TEXT, type TEXT, step INTEGER, branch_min REAL, branch_max REAL,
  value_0 REAL, value_1 REAL, value_2 REAL, value_3 REAL, value_4 REAL, value_5 REAL, value_6 REAL, value_7 REAL, value_8 REAL, value_9 REAL);
INSERT INTO Polynomial VALUES('NRGI_2002_CO','0800','0','A','cooling','capacity',0,-20,30,1.10,0.030,-0.008,0,0,0,0,0,0,0),
('NRGI_2002_CO','0800','0','A','cooling','capacity',0,30,52,1.21,0.030,-0.012,0,0,0,0,0,0,0),
('NRGI_2002_CO','0800','0','A','cooling','absorbed',0,-20,52,0.37,-0.010,0.020,0,0,0,0,0,0,0),
('NRGI_2002_CO','0800','0','A','cooling','capacity',1,-20,52,0.61,0.015,-0.006,0,0,0,0,0,0,0),
('NRGI_2002_CO','0800','0','A','cooling','absorbed',1,-20,52,0.19,-0.005,0.010,0,0,0,0,0,0,0),
('NRGI_2002_CO','1000','0','A','cooling','capacity',0,-20,52,1.21,0.030,-0.012,0,0,0,0,0,0,0),
('NRGI_2002_CO','1000','0','A','cooling','absorbed',0,-20,52,0.37,-0.010,0.020,0,0,0,0,0,0,0),
('NGW_2410_HP','0150','S','','cooling','capacity',0,-10,60,0.93,0.030,-0.004,0,0,0,0,0,0,0),
('NGW_2410_HP','0150','S','','cooling','absorbed',0,-10,60,0.671,-0.008,0.011,0,0,0,0,0,0,0),
('NGW_2410_HP','0150','S','','heating','capacity',0,-10,60,0.915,0.025,-0.002,0,0,0,0,0,0,0),
('NGW_2410_HP','0150','S','','heating','absorbed',0,-10,60,0.547,-0.006,0.011,0,0,0,0,0,0,0),
('NGW_2410_HP','0200','S','','cooling','capacity',0,-10,60,0.93,0.030,-0.004,0,0,0,0,0,0,0),
('NGW_2410_HP','0200','S','','cooling','absorbed',0,-10,60,0.671,-0.008,0.011,0,0,0,0,0,0,0),
('NGW_2410_HP','0200','S','','heating','capacity',0,-10,60,0.915,0.025,-0.002,0,0,0,0,0,0,0),
('NGW_2410_HP','0200','S','','heating','absorbed',0,-10,60,0.547,-0.006,0.011,0,0,0,0,0,0,0);
-- Operating envelopes (Generic.LoadEnvelopes): Points is "x y, x y, ..." (air or source temperature, leaving water temperature);
-- Type is Calculator.Envelope.EnvelopeType, Color an EnvelopeColor.
CREATE TABLE Envelopes(Code TEXT, Size TEXT, Version TEXT, Mode TEXT, Type INTEGER, Tag TEXT, LocalizationTag TEXT, Description TEXT, Rules TEXT,
  OrderBy INTEGER, Step REAL, Hide INTEGER, Fill INTEGER, Color INTEGER, Points TEXT);
INSERT INTO Envelopes VALUES('NRGI_2002_CO','%','%','cooling',0,'std','Envelope_Standard','Standard','',0,0,0,1,0,'-10 5, 46 5, 46 15, 35 18, -10 18'),
('NRGI_2002_CO','%','%','cooling',1,'dcp','Envelope_LowTemperature','Low water temperature','',1,0,0,1,1,'-10 -8, 40 -8, 40 5, -10 5'),
('NGW_2410_HP','%','%','cooling',0,'std','Envelope_Standard','Standard','',0,0,0,1,0,'20 4, 50 4, 50 18, 20 18'),
('NGW_2410_HP','%','%','heating',0,'std','Envelope_Standard','Standard','',0,0,0,1,4,'-5 25, 20 25, 20 60, 5 60, -5 50');
-- Pumps a unit can have, by plumbing key (Generic.LoadPumpList); Pump is pump_data.simplifiedName.
CREATE TABLE Pumps(Code TEXT, Size TEXT, Model TEXT, Version TEXT, Plumbing TEXT, Pump TEXT, FlowRate REAL, InModule INTEGER);
INSERT INTO Pumps VALUES('NRGI_2002_CO','%','%','%','P1','P80L',1,1),('NRGI_2002_CO','%','%','%','P2','P80L',1,1),('NRGI_2002_CO','%','%','%','P2','P80L',1,1),
('NGW_2410_HP','0150','%','%','U1','C25',1,1),('NGW_2410_HP','0200','%','%','U1','C32',1,1),('NGW_2410_HP','%','%','%','G1','C32',1,1);
CREATE TABLE pump_data(simplifiedName TEXT, fullName TEXT, volt INTEGER, frequency INTEGER, phase INTEGER, poles INTEGER, efficiency REAL, motorName TEXT,
  nominalPower REAL, minFlow INTEGER, maxFlow INTEGER, maxPower REAL, maxCurrent REAL, maxEthGlyRings INTEGER, maxPropGlyRings INTEGER,
  maxEthGlyAllowed INTEGER, maxPropGlyAllowed INTEGER, isCirculator INTEGER, weight REAL,
  head_0 REAL, head_1 REAL, head_2 REAL, head_3 REAL, head_4 REAL, head_5 REAL, head_6 REAL, head_7 REAL, head_8 REAL, head_9 REAL,
  power_0 REAL, power_1 REAL, power_2 REAL, power_3 REAL, power_4 REAL, power_5 REAL, power_6 REAL, power_7 REAL, power_8 REAL, power_9 REAL);
INSERT INTO pump_data VALUES('P80L','In-line pump 80 low head',400,50,3,4,0.72,'IE3 2.2 kW',2.2,15000,60000,2.6,4.9,30,30,50,50,0,48,
  210,0.0005,-0.00000007,NULL,NULL,NULL,NULL,NULL,NULL,NULL,1500,0.012,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('C25','Circulator 25',230,50,1,2,0.45,NULL,0.25,2000,14000,0.3,1.4,30,30,40,40,1,6,
  95,0.0008,-0.0000004,NULL,NULL,NULL,NULL,NULL,NULL,NULL,180,0.004,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('C32','Circulator 32',230,50,1,2,0.48,NULL,0.37,3000,20000,0.45,2.0,30,30,40,40,1,8,
  110,0.0006,-0.0000002,NULL,NULL,NULL,NULL,NULL,NULL,NULL,260,0.005,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
CREATE TABLE PerformanceTables(Code TEXT, Size TEXT, Version TEXT, Mode TEXT, Type TEXT, x REAL, y REAL, z REAL, xStep REAL, yStep REAL, step INTEGER);
-- Diagrams (Generic.wLetturaCurva): diagram Curve (Sub) of a unit, made of lines Line (parameter P) of points Point (X, Y).
CREATE TABLE Curves(Code TEXT, Size TEXT, Version TEXT, Curve TEXT, Sub TEXT, Line INTEGER, P REAL, Point INTEGER, X REAL, Y REAL);
INSERT INTO Curves VALUES('NRGI_2002_CO','0800','%','2','',1,1,1,17300,68),('NRGI_2002_CO','0800','%','2','',1,1,2,34600,27),('NRGI_2002_CO','0800','%','2','',1,1,3,57600,8),
('NRGI_2002_CO','1000','%','2','',1,1,1,20900,62),('NRGI_2002_CO','1000','%','2','',1,1,2,41800,25),('NRGI_2002_CO','1000','%','2','',1,1,3,69800,7);
-- part-models-a1: BSM_1501_60HZ_CO, sizes 150 and 200 of version A (capacities and powers in W).
INSERT INTO Performances VALUES('BSM_1501_60HZ_CO','150','A','cooling',41500,13800,25.1),('BSM_1501_60HZ_CO','200','A','cooling',52300,17600,31.7);
INSERT INTO Generic VALUES('BSM_1501_60HZ_CO','150','%','0','0',14.1,10.2,12.9,15.3,16.0,NULL,NULL,NULL,NULL,NULL),('BSM_1501_60HZ_CO','200','%','0','0',14.3,10.1,13.2,15.6,16.4,NULL,NULL,NULL,NULL,NULL);
INSERT INTO Fans VALUES('BSM_1501_60HZ_CO','150','%','cooling',1,0,2,12800,900,1100,0),('BSM_1501_60HZ_CO','200','%','cooling',1,0,2,16500,1100,1300,0);
INSERT INTO Exchangers VALUES('BSM_1501_60HZ_CO','150','%',0,0,1,0,'1 1/2"','1 1/2"',2.9,4300,11900,21.0,0,0,0,0,0),('BSM_1501_60HZ_CO','200','%',0,0,1,0,'1 1/2"','1 1/2"',3.6,5400,15000,17.5,0,0,0,0,0);
INSERT INTO CoolingCircuits VALUES('BSM_1501_60HZ_CO','150','%',1,2,2,8100,0,1,0.03,3),('BSM_1501_60HZ_CO','200','%',1,2,2,10300,0,1,0.03,3);
INSERT INTO Currents VALUES('BSM_1501_60HZ_CO','150','%',31.0,98.0,35.0,50.0,10),('BSM_1501_60HZ_CO','200','%',38.0,121.0,43.0,63.0,10);
INSERT INTO SizeWeights VALUES('BSM_1501_60HZ_CO','150','%',410,420,1150,0,0,1150,0,0,2100,0,0,0,0,0),('BSM_1501_60HZ_CO','200','%',480,492,1150,0,0,1150,0,0,2400,0,0,0,0,0);
INSERT INTO SecurityAreas VALUES('BSM_1501_60HZ_CO','150','%',800,800,800,800,0,0,0,0),('BSM_1501_60HZ_CO','200','%',800,800,800,800,0,0,0,0);
INSERT INTO SoundData VALUES('BSM_1501_60HZ_CO','150','%','cooling','',35,NULL,1200,700,78.0,46.0,80.1,77.3,75.2,74.0,72.1,67.4,61.0,54.2),
('BSM_1501_60HZ_CO','200','%','cooling','',35,NULL,1200,700,79.0,47.0,81.0,78.2,76.1,75.0,73.0,68.3,62.1,55.0);
-- capacity 1 + 0.03 (tw - 7) - 0.01 (ta - 35), power 1 - 0.01 (tw - 7) + 0.015 (ta - 35)
INSERT INTO Polynomial VALUES('BSM_1501_60HZ_CO','150','0','A','cooling','capacity',0,-20,52,1.14,0.03,-0.01,0,0,0,0,0,0,0),
('BSM_1501_60HZ_CO','150','0','A','cooling','absorbed',0,-20,52,0.545,-0.01,0.015,0,0,0,0,0,0,0),
('BSM_1501_60HZ_CO','200','0','A','cooling','capacity',0,-20,52,1.14,0.03,-0.01,0,0,0,0,0,0,0),
('BSM_1501_60HZ_CO','200','0','A','cooling','absorbed',0,-20,52,0.545,-0.01,0.015,0,0,0,0,0,0,0);
-- cooling envelope as the engine checks it (leaving water, air); the model cuts it where the valve of the application works
INSERT INTO Envelopes VALUES('BSM_1501_60HZ_CO','%','%','cooling',0,'std','Envelope_Standard','Standard','',0,0,0,1,0,'-10 -20, 18 -20, 18 50, -10 50');
-- WWM_1709_60HZ_CO (water-to-water, 60 Hz), sizes 0050 and 0060.
INSERT INTO Performances VALUES('WWM_1709_60HZ_CO','0050','%','cooling',50300,11200,24.0),('WWM_1709_60HZ_CO','0060','%','cooling',61000,13500,29.0);
INSERT INTO Generic VALUES('WWM_1709_60HZ_CO','0050','%','0','0',5.1,0,0,0,0,NULL,NULL,NULL,NULL,NULL),('WWM_1709_60HZ_CO','0060','%','0','0',5.2,0,0,0,0,NULL,NULL,NULL,NULL,NULL);
INSERT INTO Exchangers VALUES('WWM_1709_60HZ_CO','0050','%',0,0,1,0,'2"','2"',4.0,4300,14500,19.0,21.0,0,0,0,0),('WWM_1709_60HZ_CO','0050','%',1,0,1,0,'2"','2"',4.0,5200,17500,18.0,20.0,0,0,0,0),
('WWM_1709_60HZ_CO','0060','%',0,0,1,0,'2"','2"',4.6,5200,17500,17.0,19.0,0,0,0,0),('WWM_1709_60HZ_CO','0060','%',1,0,1,0,'2"','2"',4.6,6300,21000,16.0,18.0,0,0,0,0);
INSERT INTO CoolingCircuits VALUES('WWM_1709_60HZ_CO','0050','%',0,0,2,12.0,0,1,0.03,0),('WWM_1709_60HZ_CO','0060','%',0,0,2,14.5,0,1,0.03,0);
INSERT INTO Currents VALUES('WWM_1709_60HZ_CO','0050','%',26.0,98.0,30.0,45.0,5),('WWM_1709_60HZ_CO','0060','%',31.0,118.0,36.0,50.0,5);
INSERT INTO SizeWeights VALUES('WWM_1709_60HZ_CO','0050','%',330,345,1400,0,0,800,0,0,1000,0,0,0,0,0),('WWM_1709_60HZ_CO','0060','%',360,378,1400,0,0,800,0,0,1000,0,0,0,0,0);
INSERT INTO SecurityAreas VALUES('WWM_1709_60HZ_CO','0050','%',600,600,600,600,0,0,0,0),('WWM_1709_60HZ_CO','0060','%',600,600,600,600,0,0,0,0);
INSERT INTO Polynomial VALUES('WWM_1709_60HZ_CO','0050','°','1','cooling','capacity',0,-20,80,0.85,0.030,-0.004,0,0,0,0,0,0,0),
('WWM_1709_60HZ_CO','0050','°','1','cooling','absorbed',0,-20,80,0.63,-0.008,0.011,0,0,0,0,0,0,0),
('WWM_1709_60HZ_CO','0060','°','1','cooling','capacity',0,-20,80,0.85,0.030,-0.004,0,0,0,0,0,0,0),
('WWM_1709_60HZ_CO','0060','°','1','cooling','absorbed',0,-20,80,0.63,-0.008,0.011,0,0,0,0,0,0,0);
INSERT INTO Envelopes VALUES('WWM_1709_60HZ_CO','%','%','cooling',0,'std','Envelope_Standard','Standard','',0,0,0,1,0,'4 25, 18 25, 18 55, 4 55');
-- its sizes by model (Version '1'), as the search by capacity lists them (Generic.FindUnitRange)
INSERT INTO Performances VALUES('WWM_1709_60HZ_CO','0050','1','cooling',50300,11200,24.0),('WWM_1709_60HZ_CO','0060','1','cooling',61000,13500,29.0);
-- WWMG_2510_60HZ_HP (water-to-water heat pump, 60 Hz), size 0050: heating polynomials in two part-load steps
-- (x the source outlet, y the user outlet).
INSERT INTO Performances VALUES('WWMG_2510_60HZ_HP','0050','%','cooling',50300,11200,24.0),('WWMG_2510_60HZ_HP','0050','%','heating',60000,14000,28.0);
INSERT INTO Generic VALUES('WWMG_2510_60HZ_HP','0050','%','0','0',5.1,0,0,0,0,NULL,NULL,NULL,NULL,NULL);
INSERT INTO Exchangers VALUES('WWMG_2510_60HZ_HP','0050','%',0,0,1,0,'2"','2"',4.0,4300,14500,19.0,21.0,0,0,0,0),('WWMG_2510_60HZ_HP','0050','%',1,0,1,0,'2"','2"',4.0,5200,17500,18.0,20.0,0,0,0,0);
INSERT INTO CoolingCircuits VALUES('WWMG_2510_60HZ_HP','0050','%',0,0,2,12.0,0,1,0.03,0);
INSERT INTO Currents VALUES('WWMG_2510_60HZ_HP','0050','%',26.0,98.0,30.0,45.0,5);
INSERT INTO SizeWeights VALUES('WWMG_2510_60HZ_HP','0050','%',330,345,1400,0,0,800,0,0,1000,0,0,0,0,0);
INSERT INTO SecurityAreas VALUES('WWMG_2510_60HZ_HP','0050','%',600,600,600,600,0,0,0,0);
INSERT INTO Polynomial VALUES('WWMG_2510_60HZ_HP','0050','1','','cooling','capacity',0,-20,80,0.85,0.030,-0.004,0,0,0,0,0,0,0),
('WWMG_2510_60HZ_HP','0050','1','','cooling','absorbed',0,-20,80,0.63,-0.008,0.011,0,0,0,0,0,0,0),
('WWMG_2510_60HZ_HP','0050','1','','heating','capacity',0,-20,80,0.915,0.025,-0.002,0,0,0,0,0,0,0),
('WWMG_2510_60HZ_HP','0050','1','','heating','absorbed',0,-20,80,0.547,-0.006,0.011,0,0,0,0,0,0,0),
('WWMG_2510_60HZ_HP','0050','1','','heating','capacity',1,-20,80,0.4575,0.0125,-0.001,0,0,0,0,0,0,0),
('WWMG_2510_60HZ_HP','0050','1','','heating','absorbed',1,-20,80,0.3282,-0.0036,0.0066,0,0,0,0,0,0,0);
INSERT INTO Envelopes VALUES('WWMG_2510_60HZ_HP','%','%','cooling',0,'std','Envelope_Standard','Standard','',0,0,0,1,0,'4 25, 18 25, 18 55, 4 55');
-- EHT_2003 (chilled beam) EHT2012A: key 0 dimensions A, B, C and weight; key 1 nominal data.
INSERT INTO Generic VALUES('EHT_2003','2012A','%','0','0',1200,593,210,24,NULL,NULL,NULL,NULL,NULL,NULL),('EHT_2003','2012A','%','1','0',16,4.5,0.04,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
-- REPURO (heat recovery): fan curves 1 (G4 filters) and 2 (F7) of sizes 100 and 170, one line (P 1) of flow (m3/h) and
-- available pressure (Pa), within the flows their 220 mm exchanger takes (up to 650 m3/h, where its efficiency is
-- still about 54 %); curve 3 the water plenum's air pressure drop by flow (sizes up to 350).
INSERT INTO Curves VALUES('REPURO','100','%','1','',1,1,1,200,212),
('REPURO','100','%','1','',1,1,2,250,189),
('REPURO','100','%','1','',1,1,3,300,162),
('REPURO','100','%','1','',1,1,4,350,131),
('REPURO','100','%','1','',1,1,5,400,96),
('REPURO','100','%','1','',1,1,6,450,57),
('REPURO','100','%','2','',1,1,1,200,192),
('REPURO','100','%','2','',1,1,2,250,169),
('REPURO','100','%','2','',1,1,3,300,142),
('REPURO','100','%','2','',1,1,4,350,111),
('REPURO','100','%','2','',1,1,5,400,76),
('REPURO','100','%','2','',1,1,6,450,37),
('REPURO','170','%','1','',1,1,1,250,390),
('REPURO','170','%','1','',1,1,2,330,345),
('REPURO','170','%','1','',1,1,3,410,290),
('REPURO','170','%','1','',1,1,4,490,224),
('REPURO','170','%','1','',1,1,5,570,148),
('REPURO','170','%','1','',1,1,6,650,62),
('REPURO','170','%','2','',1,1,1,250,370),
('REPURO','170','%','2','',1,1,2,330,325),
('REPURO','170','%','2','',1,1,3,410,270),
('REPURO','170','%','2','',1,1,4,490,204),
('REPURO','170','%','2','',1,1,5,570,128),
('REPURO','170','%','2','',1,1,6,650,42),
('REPURO','','PLS350','3','',1,1,1,200,2),
('REPURO','','PLS350','3','',1,1,2,600,12),
('REPURO','','PLS350','3','',1,1,3,1000,30),
('REPURO','','PLS350','3','',1,1,4,1400,58),
('REPURO','','PLS350','3','',1,1,5,1800,95),
('REPURO','','PLS350','3','',1,1,6,2000,118);
-- part-t-awww: BSM_1501_60HZ_CO's part-load EER at 100/75/50/25 % (curve 1), read for the notes of the check screen.
INSERT INTO Generic VALUES('BSM_1501_60HZ_CO','150','%','1','0',10.2,12.9,15.3,16.0,NULL,NULL,NULL,NULL,NULL,NULL),('BSM_1501_60HZ_CO','200','%','1','0',10.1,13.2,15.6,16.4,NULL,NULL,NULL,NULL,NULL,NULL);
-- part-t-awww: NGW_2410_HP's cooling envelope with the user (evaporator) water on X, as the model reads it and the heating envelope is given.
UPDATE Envelopes SET Points = '4 20, 4 50, 18 50, 18 20' WHERE Code = 'NGW_2410_HP' AND Mode = 'cooling';
-- part-t-awww: NGW_2410_HP's capacities and powers in W, as the calculators read them (they were given in kW).
UPDATE Performances SET Capacity = Capacity * 1000, Power = Power * 1000 WHERE Code = 'NGW_2410_HP';
-- part-t-awww: drop coefficients of these families in kPa/(l/h)² as CalcDPx takes them (they were given as drops in kPa, about at their 7000 l/h).
UPDATE Exchangers SET Kcoefficient = Kcoefficient * 2.0E-8, Kcoefficient2 = Kcoefficient2 * 2.0E-8 WHERE Code IN ('NGW_2410_HP', 'BSM_1501_60HZ_CO');
-- part-awfix: NRGI_2002_CO's cooling envelopes with the water out on X and the air on Y, as the model reads them (they were given the other way);
-- its drop coefficients in kPa/(l/h)² as CalcDPx takes them (they were given as drops in kPa, about at its 35000 l/h).
UPDATE Envelopes SET Points = '5 -10, 5 46, 15 46, 18 35, 18 -10' WHERE Code = 'NRGI_2002_CO' AND Tag = 'std';
UPDATE Envelopes SET Points = '-8 -10, -8 40, 5 40, 5 -10' WHERE Code = 'NRGI_2002_CO' AND Tag = 'dcp';
UPDATE Exchangers SET Kcoefficient = Kcoefficient * 8.0E-10, Kcoefficient2 = Kcoefficient2 * 8.0E-10 WHERE Code = 'NRGI_2002_CO';
-- The pumps' power curves in kW, as pumpData reads them (they were given in W); NRGI_2002_CO's inverter
-- compressors' and fans' plate powers in W, as the CEE sheet reads them (they were given in kW), its compressors driven by inverter (2).
UPDATE pump_data SET power_0 = power_0 / 1000.0, power_1 = power_1 / 1000.0, power_2 = power_2 / 1000.0 WHERE simplifiedName IN ('P80L', 'C25', 'C32');
UPDATE CoolingCircuits SET InverterMaximumPower = InverterMaximumPower * 1000 WHERE Code = 'NRGI_2002_CO';
UPDATE CoolingCircuits SET CompressorDriver = 2 WHERE Code = 'NRGI_2002_CO';
UPDATE Fans SET PlatePower = PlatePower * 1000 WHERE Code = 'NRGI_2002_CO';
-- NRGI_2002_HP (model H, version A), sizes 0800 and 1000: capacities and powers in W, plate powers in W,
-- drop coefficients in kPa/(l/h)² (cooling, heating); polynomials normalised to 1 at 35 °C air / 7 °C water (cooling,
-- on water then air) and 7 °C air / 45 °C water (heating, on air then water); envelopes on the same axes.
INSERT INTO Performances VALUES('NRGI_2002_HP','0800','A','cooling',195000,63000,114.0),('NRGI_2002_HP','0800','A','heating',210000,64000,116.0),
('NRGI_2002_HP','1000','A','cooling',236000,78000,140.0),('NRGI_2002_HP','1000','A','heating',255000,79000,142.0);
INSERT INTO Generic VALUES('NRGI_2002_HP','0800','%','3','0',400,50,3,0,0,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_HP','1000','%','3','0',400,50,3,0,0,NULL,NULL,NULL,NULL,NULL),
('NRGI_2002_HP','0800','%','70','0',15.0,15.0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_HP','1000','%','70','0',17.5,17.5,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('NRGI_2002_HP','0800','%','70','1',6.2,6.2,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_HP','1000','%','70','1',6.8,6.8,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('NRGI_2002_HP','0800','%','0','0',0.93,0.88,0.81,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NRGI_2002_HP','1000','%','0','0',0.94,0.89,0.82,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
INSERT INTO Fans VALUES('NRGI_2002_HP','0800','%','cooling',1,0,4,62000,1900,2200,0),('NRGI_2002_HP','1000','%','cooling',1,0,5,77500,1900,2200,0),
('NRGI_2002_HP','0800','%','heating',1,0,4,62000,1900,2200,0),('NRGI_2002_HP','1000','%','heating',1,0,5,77500,1900,2200,0);
INSERT INTO Exchangers VALUES('NRGI_2002_HP','0800','%',0,0,1,1,'3"','3"',18.5,17300,57600,6.9E-9,7.5E-9,1,24,0,0),('NRGI_2002_HP','1000','%',0,0,1,1,'3"','3"',22.0,20900,69800,6.3E-9,6.9E-9,1,24,0,0);
INSERT INTO CoolingCircuits VALUES('NRGI_2002_HP','0800','%',2,0,4,0,74000,2,0.03,0),('NRGI_2002_HP','1000','%',2,0,4,0,90000,2,0.03,0);
INSERT INTO Currents VALUES('NRGI_2002_HP','0800','%',150.0,150.0,168.0,200.0,10),('NRGI_2002_HP','1000','%',183.0,183.0,205.0,250.0,10);
INSERT INTO SizeWeights VALUES('NRGI_2002_HP','0800','%',1950,1990,2450,0,0,2200,0,0,4750,0,0,0,0,0),('NRGI_2002_HP','1000','%',2260,2305,2450,0,0,2200,0,0,5950,0,0,0,0,0);
INSERT INTO SecurityAreas VALUES('NRGI_2002_HP','0800','%',1500,1500,1500,1500,0,0,0,0),('NRGI_2002_HP','1000','%',1500,1500,1500,1500,0,0,0,0);
INSERT INTO SoundData VALUES('NRGI_2002_HP','0800','%','cooling','',35,NULL,1200,700,89.5,57.5,91.2,88.0,86.3,85.1,83.0,78.4,72.1,65.0),
('NRGI_2002_HP','1000','%','cooling','',35,NULL,1200,700,90.5,58.3,92.0,89.1,87.2,86.0,84.1,79.3,73.0,66.2);
INSERT INTO Energy VALUES('NRGI_2002_HP','NRGH%','MA',128.0,185.0,'A+',0,0),('NRGI_2002_HP','NRGH%','BA',162.0,190.2,'A++',0,0);
INSERT INTO Polynomial VALUES('NRGI_2002_HP','0800','H','A','cooling','capacity',0,-20,52,1.21,0.030,-0.012,0,0,0,0,0,0,0),
('NRGI_2002_HP','0800','H','A','cooling','absorbed',0,-20,52,0.37,-0.010,0.020,0,0,0,0,0,0,0),
('NRGI_2002_HP','0800','H','A','heating','capacity',0,-20,52,1.05,0.025,-0.005,0,0,0,0,0,0,0),
('NRGI_2002_HP','0800','H','A','heating','absorbed',0,-20,52,0.36,-0.005,0.015,0,0,0,0,0,0,0),
('NRGI_2002_HP','1000','H','A','cooling','capacity',0,-20,52,1.21,0.030,-0.012,0,0,0,0,0,0,0),
('NRGI_2002_HP','1000','H','A','cooling','absorbed',0,-20,52,0.37,-0.010,0.020,0,0,0,0,0,0,0),
('NRGI_2002_HP','1000','H','A','heating','capacity',0,-20,52,1.05,0.025,-0.005,0,0,0,0,0,0,0),
('NRGI_2002_HP','1000','H','A','heating','absorbed',0,-20,52,0.36,-0.005,0.015,0,0,0,0,0,0,0);
INSERT INTO Envelopes VALUES('NRGI_2002_HP','%','%','cooling',0,'std','Envelope_Standard','Standard','',0,0,0,1,0,'5 -10, 5 46, 15 46, 18 35, 18 -10'),
('NRGI_2002_HP','%','%','heating',0,'std','Envelope_Standard','Standard','',0,0,0,1,4,'-15 25, -15 45, -5 55, 35 55, 35 25');
INSERT INTO Pumps VALUES('NRGI_2002_HP','%','%','%','P1','P80L',1,1);
-- NRGI_2002_CO's version E (low noise), sizes 0800 and 1000, in W; its polynomials as version A's.
INSERT INTO Performances VALUES('NRGI_2002_CO','0800','E','cooling',193000,60500,109.8),('NRGI_2002_CO','1000','E','cooling',234000,75000,134.9);
INSERT INTO Polynomial SELECT code, size, model, 'E', mode, type, step, branch_min, branch_max, value_0, value_1, value_2, value_3, value_4, value_5, value_6, value_7, value_8, value_9
  FROM Polynomial WHERE code = 'NRGI_2002_CO' AND version = 'A';
-- CPS_2007_UP, sizes 0150 and 0200. Key 10: rated data of its working modes by sp (W, A; 0 cooling, 1 recovery,
-- 2 booster, 3 cooling+booster, 4 recovery+booster, 5 cooling+recovery, 6 all three); key 11: tapping pump and loop pump
-- at minimum and duty flow (W). No polynomials: the capsule rates at its data. Exchangers: 0 cooling, 1 booster, 2 recovery.
-- Envelopes: cooling (water out, air), recovery (air, water out), booster (its water out, the loop's); where cooling and
-- recovery work together, each on the other's water.
INSERT INTO Generic VALUES('CPS_2007_UP','0150','%','10','0',150000,45000,80,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0150','%','10','1',165000,47000,82,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0150','%','10','2',60000,15000,30,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0150','%','10','3',150000,45000,110,60000,15000,NULL,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0150','%','10','4',165000,47000,112,60000,15000,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0150','%','10','5',190000,45000,80,145000,NULL,NULL,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0150','%','10','6',190000,45000,110,60000,15000,145000,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0200','%','10','0',200000,60000,105,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0200','%','10','1',220000,62000,108,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0200','%','10','2',80000,20000,40,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0200','%','10','3',200000,60000,145,80000,20000,NULL,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0200','%','10','4',220000,62000,148,80000,20000,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0200','%','10','5',255000,60000,105,195000,NULL,NULL,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0200','%','10','6',255000,60000,145,80000,20000,195000,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0150','%','11','0',120,250,400,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0200','%','11','0',150,300,480,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('CPS_2007_UP','0150','%','3','0',400,50,3,1,0,NULL,NULL,NULL,NULL,NULL),('CPS_2007_UP','0200','%','3','0',400,50,3,1,0,NULL,NULL,NULL,NULL,NULL);
INSERT INTO Fans VALUES('CPS_2007_UP','0150','%','cooling',2,0,3,48000,1500,1800,0),('CPS_2007_UP','0200','%','cooling',2,0,4,64000,1500,1800,0);
INSERT INTO Exchangers VALUES('CPS_2007_UP','0150','%',0,0,1,1,'2 1/2"','2 1/2"',12.0,10000,40000,6.0E-8,0,0,0,0,0),('CPS_2007_UP','0150','%',1,0,1,0,'1 1/4"','1 1/4"',2.0,2000,10000,0,1.0E-6,0,0,0,0),
('CPS_2007_UP','0150','%',2,0,1,1,'2 1/2"','2 1/2"',12.0,5000,45000,0,6.0E-8,0,0,0,0),
('CPS_2007_UP','0200','%',0,0,1,1,'3"','3"',15.0,13000,52000,4.0E-8,0,0,0,0,0),('CPS_2007_UP','0200','%',1,0,1,0,'1 1/2"','1 1/2"',2.6,2500,13000,0,6.0E-7,0,0,0,0),
('CPS_2007_UP','0200','%',2,0,1,1,'3"','3"',15.0,6000,58000,0,2.5E-8,0,0,0,0);
INSERT INTO CoolingCircuits VALUES('CPS_2007_UP','0150','%',1,0,2,24000,0,2,0.03,0),('CPS_2007_UP','0200','%',1,0,2,32000,0,2,0.03,0);
INSERT INTO Currents VALUES('CPS_2007_UP','0150','%',120.0,260.0,135.0,160.0,10),('CPS_2007_UP','0200','%',160.0,330.0,180.0,200.0,10);
INSERT INTO SizeWeights VALUES('CPS_2007_UP','0150','%',1650,1720,2200,0,0,2200,0,0,4100,0,0,0,0,0),('CPS_2007_UP','0200','%',1980,2070,2200,0,0,2200,0,0,5200,0,0,0,0,0);
INSERT INTO SoundData VALUES('CPS_2007_UP','0150','%','cooling','',35,12000700,NULL,NULL,86.0,54.0,88.0,85.1,83.2,82.0,80.1,75.3,69.0,62.1),
('CPS_2007_UP','0200','%','cooling','',35,12000700,NULL,NULL,87.0,55.0,89.1,86.0,84.1,83.0,81.0,76.2,70.1,63.0);
INSERT INTO Envelopes VALUES('CPS_2007_UP','%','%','cooling',0,'std','Envelope_Standard','Standard','',0,0,0,0,0,'4 -10, 18 -10, 18 46, 4 46'),
('CPS_2007_UP','%','%','recovery',1,'rec','Envelope_Standard','Standard','',0,0,0,0,4,'-15 30, 42 30, 42 55, -15 55'),
('CPS_2007_UP','%','%','dhw',2,'dhw','Envelope_Standard','Standard','',0,0,0,0,4,'50 20, 73 20, 73 60, 50 60'),
('CPS_2007_UP','%','%','cooling+dhw',0,'std','Envelope_Standard','Standard','',0,0,0,0,0,'4 -10, 18 -10, 18 46, 4 46'),
('CPS_2007_UP','%','%','cooling+dhw',2,'dhw','Envelope_Standard','Standard','',1,0,0,0,4,'50 20, 73 20, 73 60, 50 60'),
('CPS_2007_UP','%','%','recovery+dhw',1,'rec','Envelope_Standard','Standard','',0,0,0,0,4,'-15 30, 42 30, 42 55, -15 55'),
('CPS_2007_UP','%','%','recovery+dhw',2,'dhw','Envelope_Standard','Standard','',1,0,0,0,4,'50 20, 73 20, 73 60, 50 60'),
('CPS_2007_UP','%','%','cooling+recovery',0,'std','Envelope_Standard','Standard','',0,0,0,0,0,'4 25, 18 25, 18 60, 4 60'),
('CPS_2007_UP','%','%','cooling+recovery',1,'rec','Envelope_Standard','Standard','',1,0,0,0,4,'4 30, 18 30, 18 55, 4 55'),
('CPS_2007_UP','%','%','cooling+recovery+dhw',0,'std','Envelope_Standard','Standard','',0,0,0,0,0,'4 25, 18 25, 18 60, 4 60'),
('CPS_2007_UP','%','%','cooling+recovery+dhw',1,'rec','Envelope_Standard','Standard','',1,0,0,0,4,'4 30, 18 30, 18 55, 4 55'),
('CPS_2007_UP','%','%','cooling+recovery+dhw',2,'dhw','Envelope_Standard','Standard','',2,0,0,0,4,'50 20, 73 20, 73 60, 50 60');
INSERT INTO Pumps VALUES('CPS_2007_UP','%','%','%','R1','C40K',1,1);
INSERT INTO pump_data VALUES('C40K','Circulator 40, power in kW',230,50,1,2,0.5,NULL,0.45,2000,45000,0.8,3.8,30,30,40,40,1,12,
  130,0,-0.00000004,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0.3,0.00001,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
-- EHT_2003 EHT2015A, the 1.5 m chilled beam: dimensions and weight, nominal data.
INSERT INTO Generic VALUES('EHT_2003','2015A','%','0','0',1500,593,210,29,NULL,NULL,NULL,NULL,NULL,NULL),('EHT_2003','2015A','%','1','0',20,4.5,0.05,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
-- NRB_1412_HP (NRB, model H, version E), size 2600: NRGI_2002_HP's size 0800 data (W), polynomials and envelopes.
INSERT INTO Performances VALUES('NRB_1412_HP','2600','E','cooling',195000,63000,114.0),('NRB_1412_HP','2600','E','heating',210000,64000,116.0);
INSERT INTO Generic VALUES('NRB_1412_HP','2600','%','3','0',400,50,3,0,0,NULL,NULL,NULL,NULL,NULL),('NRB_1412_HP','2600','%','70','0',15.0,15.0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),
('NRB_1412_HP','2600','%','70','1',6.2,6.2,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL),('NRB_1412_HP','2600','%','0','0',0.93,0.88,0.81,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
INSERT INTO Fans VALUES('NRB_1412_HP','2600','%','cooling',1,0,4,62000,1900,2200,0),('NRB_1412_HP','2600','%','heating',1,0,4,62000,1900,2200,0);
INSERT INTO Exchangers VALUES('NRB_1412_HP','2600','%',0,0,1,1,'3"','3"',18.5,17300,57600,6.9E-9,7.5E-9,1,24,0,0);
INSERT INTO CoolingCircuits VALUES('NRB_1412_HP','2600','%',2,0,4,0,74000,2,0.03,0);
INSERT INTO Currents VALUES('NRB_1412_HP','2600','%',150.0,150.0,168.0,200.0,10);
INSERT INTO SizeWeights VALUES('NRB_1412_HP','2600','%',1950,1990,2450,0,0,2200,0,0,4750,0,0,0,0,0);
INSERT INTO SecurityAreas VALUES('NRB_1412_HP','2600','%',1500,1500,1500,1500,0,0,0,0);
INSERT INTO Polynomial SELECT 'NRB_1412_HP', '2600', model, 'E', mode, type, step, branch_min, branch_max, value_0, value_1, value_2, value_3, value_4, value_5, value_6, value_7, value_8, value_9
  FROM Polynomial WHERE code = 'NRGI_2002_HP' AND size = '0800';
INSERT INTO Envelopes SELECT 'NRB_1412_HP', Size, Version, Mode, Type, Tag, LocalizationTag, Description, Rules, OrderBy, Step, Hide, Fill, Color, Points
  FROM Envelopes WHERE Code = 'NRGI_2002_HP';

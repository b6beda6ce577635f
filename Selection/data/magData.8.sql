-- magData.8.edb (ConfigHelpers.DB_RATES, attached as arates / magData8): list prices.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
-- CommercialCode is a LIKE pattern; KeyTo empty is the base unit, otherwise the option it prices.
CREATE TABLE rates(UnitCode TEXT, CommercialCode TEXT, KeyTo TEXT, Rate_Italy REAL, Rate_Export REAL, HideFromList INTEGER, Rate REAL);
INSERT INTO rates VALUES('NRGI_2002_CO','NRGI0800%','',48200,50600,0,48200),('NRGI_2002_CO','NRGI1000%','',55900,58700,0,55900),
('NRGI_2002_CO','NRGI_______P1%','P1',2900,3050,0,2900),('NRGI_2002_CO','NRGI_______P2%','P2',4700,4950,0,4700),
('NGW_2410_HP','NGW0150%','',11800,12400,0,11800),('NGW_2410_HP','NGW0200%','',14100,14800,0,14100),
('DRC','DRC%','',6100,6400,0,6100),('RCN','RCN%','',5400,5700,0,5400);
CREATE TABLE old_rates(Code TEXT, Date TEXT, Rate_Italy REAL, Rate_Export REAL);
INSERT INTO old_rates VALUES('NRGI0800','2025-01-01',46900,49200);
CREATE TABLE EGRbyUnit(UnitCode TEXT, multiplier REAL, parts REAL, years INTEGER);
INSERT INTO EGRbyUnit VALUES('NRGI_2002_CO',0.021,0.35,5);
CREATE TABLE multipliers(key TEXT, value REAL);
INSERT INTO multipliers VALUES('EGRmain',0.02),('EGRvisit',0.005),('EGRextra',0.01);
INSERT INTO multipliers VALUES('EuroInstallatore',0.62),('EuroPubblico',1.05);
CREATE TABLE accex_rates(accID TEXT, Rate_Italy REAL, Rate_Export REAL);
INSERT INTO accex_rates VALUES('AVX',380,400);
-- part-config: KeyTo is the 1-based position in the commercial code of the option a row prices (the size for the unit).
UPDATE rates SET KeyTo = '5' WHERE KeyTo = '' AND UnitCode IN ('NRGI_2002_CO','NGW_2410_HP');
UPDATE rates SET KeyTo = '12' WHERE KeyTo IN ('P1','P2');
INSERT INTO rates VALUES('EHT_2003','EHT20%','4',1000,1100,0,1000),('EHT_2003','EHT20__A%','8',150,160,0,150);
-- EGR: the third value the code reads of a unit is 5 - years, the compressors it offers EGR for (NRGI two, NGW one).
UPDATE EGRbyUnit SET years = 3 WHERE UnitCode = 'NRGI_2002_CO';
INSERT INTO EGRbyUnit VALUES('NGW_2410_HP',0.018,0.3,4);
-- NRGI_2002_HP's prices (the size at position 5, the pump at 12).
INSERT INTO rates VALUES('NRGI_2002_HP','NRGH0800%','5',52100,54700,0,52100),('NRGI_2002_HP','NRGH1000%','5',60400,63400,0,60400),('NRGI_2002_HP','NRGH_______P1%','12',2900,3050,0,2900);
-- CPS_2007_UP's prices.
INSERT INTO rates VALUES('CPS_2007_UP','CPS0150%','5',61500,64600,0,61500),('CPS_2007_UP','CPS0200%','5',72800,76400,0,72800);

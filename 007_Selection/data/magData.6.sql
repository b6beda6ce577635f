-- magData.6.edb (DB_TECHDOC): technical-document texts, by unit and language.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE TechDoc(Code TEXT, Lang TEXT, Section INTEGER, Text TEXT);
INSERT INTO TechDoc VALUES('NRGI_2002_CO','en',0,'Inverter air-cooled chiller with axial fans.'),('NRGI_2002_CO','it',0,'Refrigeratore inverter condensato ad aria con ventilatori assiali.'),
('NGW_2410_HP','en',0,'Water-to-water heat pump with scroll compressors.');

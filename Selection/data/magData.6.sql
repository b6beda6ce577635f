-- magData.6.edb (DB_TECHDOC): technical-document texts, by unit and language.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
-- Option: LIKE pattern on the option of the configuration key the caller names; Flag: name or position of the argument
-- that must be true for the text to show; {name} or {position} in Text: the value of that argument.
CREATE TABLE TechDoc(Code TEXT, Option TEXT, Lang TEXT, Section INTEGER, Flag TEXT, Text TEXT);
INSERT INTO TechDoc VALUES('NRGI_2002_CO','%','en',0,'','Inverter air-cooled chiller with axial fans.'),
('NRGI_2002_CO','%','it',0,'','Refrigeratore inverter condensato ad aria con ventilatori assiali.'),
('NRGI_2002_CO','%','en',1,'','Cooling capacity {6} W with air at {7} °C and water {8}/{9} °C.'),
('NRGI_2002_CO','%','en',2,'5','Compressor sound enclosure (XP10).'),
('NGW_2410_HP','%','en',0,'','Water-to-water heat pump with scroll compressors.');
-- The fan coils' technical description (Check_FC passes the size as {4}, the cooling capacity in W as {8}, the
-- air dry bulb as {10} and the water in/out as {12}/{13}).
INSERT INTO TechDoc VALUES('FCZ','%','en',0,'','Fan coil for two-pipe systems, with a three-speed fan.'),
('FCZ','%','it',0,'','Ventilconvettore per impianti a due tubi, con ventilatore a tre velocità.'),
('FCZ','%','en',1,'','Size {4}: cooling capacity {8} W with air at {10} °C and water {12}/{13} °C.');

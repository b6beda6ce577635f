-- magData.2.edb (DB_ENERGY): energy labels (ErP) by commercial code; T$ITEM is a LIKE pattern.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE aipcs993_energy_data("T$ITEM" TEXT, "T$FAMI" TEXT, "T$MODENE" TEXT, "T$PSB" REAL, "T$ETAS" REAL, "T$LABEL" TEXT, "T$CLASSEB" TEXT, "T$CLASSEM" TEXT,
  "T$BASTEM" TEXT, "T$PNOMIN" REAL, "T$PRATBA" REAL, "T$PRATBC" REAL, "T$PRATBW" REAL, "T$PRATMA" REAL, "T$PRATMC" REAL, "T$PRATMW" REAL,
  "T$NSBA" REAL, "T$NSBC" REAL, "T$NSBW" REAL, "T$NSMA" REAL, "T$NSMC" REAL, "T$NSMW" REAL);
INSERT INTO aipcs993_energy_data VALUES('NGW0150%','NGW','H',0.012,152,'A++','A+++','A++','35',47.0,50.1,48.0,46.2,47.0,45.1,43.9,185,190,178,152,158,149);
CREATE TABLE aipcs693_energy_data("T$ITEM" TEXT, "T$FAMI" TEXT, "T$MODENE" TEXT, "T$PSB" REAL, "T$ETAS" REAL, "T$LABEL" TEXT, "T$CLASSEB" TEXT, "T$CLASSEM" TEXT,
  "T$BASTEM" TEXT, "T$PNOMIN" REAL, "T$PRATBA" REAL, "T$PRATBC" REAL, "T$PRATBW" REAL, "T$PRATMA" REAL, "T$PRATMC" REAL, "T$PRATMW" REAL,
  "T$NSBA" REAL, "T$NSBC" REAL, "T$NSBW" REAL, "T$NSMA" REAL, "T$NSMC" REAL, "T$NSMW" REAL);
CREATE TABLE coolingonly_energy_data("T$ITEM" TEXT, "T$FAMI" TEXT, "T$MODENE" TEXT, "T$ETAS" REAL, "T$PNOMIN" REAL);
INSERT INTO coolingonly_energy_data VALUES('NRGI%','NRGI','F',198,201.5);
-- Conto Termico (Generic.GetContoTermicoData): provinces and municipalities with their climatic zone.
CREATE TABLE province(id_prov INTEGER, id_reg INTEGER, nome TEXT, sigla TEXT);
INSERT INTO province VALUES(28,5,'Padova','PD'),(29,5,'Rovigo','RO'),(15,3,'Milano','MI');
CREATE TABLE comuni(id_com INTEGER, id_prov INTEGER, nome TEXT, zona_cli TEXT, gradi_giorno INTEGER);
INSERT INTO comuni VALUES(28060,28,'Padova','E',2383),(29041,29,'Rovigo','E',2466),(29004,29,'Bellombra','E',2460),(15146,15,'Milano','E',2404);
-- NRGI_2002_HP's seasonal heating data (ErP 813/2013), by its name NRGH.
INSERT INTO aipcs993_energy_data VALUES('NRGH%','NRGH','H',0.02,128,'','A++','A+','35',185.0,190.2,182.0,175.4,180.1,171.3,166.8,162,165,158,128,131,125);

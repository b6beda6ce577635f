-- docTable.edb (DB_DOCUMENTS, in the documentation folder PRODUCT_DOCUMENTS): the documents of each unit.
-- Kind: SHEET (technical sheet), DOC (manuals...), ACC (accessory sheets; childOf = id of the parent row), BIM, DWG.
-- WIRING: wiring diagrams (folder wdiag) of Category 0 base, 1 electric board, 2 thermostatic valve, 3 heat recovery, 4 fans, 5 hydronic kit.
-- AVPAD: anti-vibration kits (folder avpad) of Category 0 kit, 1 anti-vibrating mount.
-- Lang '' is any language; Config is a LIKE pattern on the chosen options joined by '_' (CAD files).
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE documents(id INTEGER PRIMARY KEY, Code TEXT, Kind TEXT, Lang TEXT, folder TEXT, filename TEXT, typeDesc TEXT, description TEXT,
  tooltip TEXT, isObsolete INTEGER, childOf INTEGER, Config TEXT, Category INTEGER);
INSERT INTO documents VALUES(1,'NRGI_2002_CO','SHEET','en','schede','NRGI_2002_en.pdf','Technical sheet','NRGI','',0,0,'',0),
(2,'NRGI_2002_CO','SHEET','it','schede','NRGI_2002_it.pdf','Scheda tecnica','NRGI','',0,0,'',0),
(3,'NRGI_2002_CO','DOC','en','istr','NRGI_2002_IM_en.pdf','Installation manual','NRGI','',0,0,'',0),
(4,'NRGI_2002_CO','ACC','en','accex','AVX_en.pdf','','Spring anti-vibration mounts','AVX',0,0,'',0),
(5,'NRGI_2002_CO','ACC','en','accex','AVX_sizes_en.pdf','','Anti-vibration mount sizes','AVX',0,4,'',0),
(6,'NRGI_2002_CO','DWG','','dwg','NRGI0800.dwg','','NRGI 0800','',0,0,'0800_%',0),
(7,'NRGI_2002_CO','BIM','','bim','NRGI0800.rfa','','NRGI 0800','',0,0,'0800_%',0),
(8,'NGW_2410_HP','SHEET','en','schede','NGW_2410_en.pdf','Technical sheet','NGW','',0,0,'',0),
(9,'NGW_2410_HP','WIRING','','wdiag','NGW_0150_SE.pdf','','Wiring diagram','',0,0,'0150_%',0),
(10,'NGW_2410_HP','WIRING','','wdiag','NGW_0150_PU.pdf','','Pumps','',0,0,'0150_%U1%',5),
(11,'NRGI_2002_CO','AVPAD','','avpad','AVX_0800.pdf','','Anti-vibration kit','',0,0,'0800_%',0);
INSERT INTO documents VALUES(221,'NGW_2410_HP','DOC','en','istr','NGW_2410_IM_en.pdf','Installation manual','NGW','',0,0,'',0);
-- The fan coils' technical sheet.
INSERT INTO documents VALUES(NULL,'FCZ','SHEET','','schede','FCZ.pdf','Technical sheet','FCZ','',0,0,'',0);

-- magData.5.edb (DB_OLDCHILLER): nominal data of older units (LoadOldValues), one row per Code/Size/Version.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE Data(Code TEXT, Size TEXT, Version TEXT, RefPFrig REAL, RefPAss REAL, RefCurr REAL, RefEseer REAL, RefDPnom REAL, RefDPnomCn REAL, RefDPnomEv REAL,
  RisPTerm REAL, RisPAss REAL, RisCurr REAL, RisDPnom REAL, RisDPnomCn REAL, RisDPnomEv REAL, RecTotPTerm REAL, RecTotPAss REAL, RecTotDPnom REAL,
  RecTotQmin REAL, RecTotQmax REAL, RecDesPTerm REAL, RecDesDPnom REAL, RecDesQmin REAL, RecDesQmax REAL, Qmin REAL, Qmax REAL,
  QminEv REAL, QmaxEv REAL, QminCn REAL, QmaxCn REAL);
INSERT INTO Data VALUES('NRL_OLD_CO','0500','%',52.3,18.1,33.0,3.9,32.0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,4500,15000,0,0,0,0),
('NRL_OLD_CO','0700','%',71.8,24.9,45.2,4.0,35.0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,6200,20600,0,0,0,0);

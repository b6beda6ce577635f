-- magData.1.edb (DB_FANCOIL): fan coils.
CREATE TABLE dbVersion(current TEXT);
INSERT INTO dbVersion VALUES('1.0.0');
CREATE TABLE RALVANO_unit(id_performance_user TEXT, item TEXT, item_2 TEXT, item_3 TEXT, item_4 TEXT, item_5 TEXT, family TEXT, size TEXT, version TEXT,
  modello TEXT, tipo_unita TEXT, tipo_motore TEXT, tipo_impianto TEXT, voltage_frequency TEXT, height REAL, length REAL, depth REAL, flag01 TEXT,
  sound_no_freq TEXT, unita TEXT);
INSERT INTO RALVANO_unit VALUES('FCZ200','FCZ200','FCZ200','FCZ200','FCZ200','FCZ200','FCZ','200','V','FCZ200','V','AC','2','230-1-50',548,640,224,'',NULL,'1'),
('FCZ300','FCZ300','FCZ300','FCZ300','FCZ300','FCZ300','FCZ','300','V','FCZ300','V','AC','2','230-1-50',548,870,224,'',NULL,'1');
CREATE TABLE CrossReference(MAGOcode TEXT, AScode TEXT);
INSERT INTO CrossReference VALUES('FCZ','FCZ200'),('FCZ','FCZ300');
CREATE TABLE RALVANO_unit_installation_type(id_performance_user TEXT, item TEXT, item_2 TEXT, item_3 TEXT, item_4 TEXT, item_5 TEXT, id_installation_type INTEGER);
INSERT INTO RALVANO_unit_installation_type VALUES('FCZ200','FCZ200','FCZ200','FCZ200','FCZ200','FCZ200',1),('FCZ300','FCZ300','FCZ300','FCZ300','FCZ300','FCZ300',1);
CREATE TABLE RalvaNo_unit_performance(id_performance_user TEXT, speed INTEGER, cool_pct REAL, cool_pcs REAL, cool_qw REAL, cool_dp REAL, cool_port_aria REAL,
  cool_pct_min REAL, cool_pct_max REAL, cool_pcs_min REAL, cool_pcs_max REAL, heat_70_ph REAL, heat_70_qw REAL, heat_70_dp REAL, heat_70_port_aria REAL,
  heat_70_pmin REAL, heat_70_pmax REAL, portata_min REAL, portata_max REAL, v_nom_preval REAL, risc_pot_elettr_resist REAL);
INSERT INTO RalvaNo_unit_performance VALUES('FCZ200',3,1.9,1.5,330,8.1,340,0,0,0,0,4.6,330,7.0,340,0,0,150,600,0,0),('FCZ300',3,2.9,2.2,500,11.9,520,0,0,0,0,6.8,500,10.2,520,0,0,200,900,0,0);
CREATE TABLE RalvaNo_coeff_conv_potenza(tipo TEXT, temp_acq_in REAL, temp_acq_delta REAL, temp_aria_bu REAL, temp_aria_bs REAL, ptot REAL, rst REAL);
CREATE TABLE RALVANO_unit_performance_noise(id_performance_user TEXT, region TEXT, frequency INTEGER, speed INTEGER, psa REAL, k5 REAL, k6 REAL, coefficients TEXT);
CREATE TABLE RALVANO_unit_accessory(item_unit TEXT, item_accessory TEXT, obbligatory INTEGER);
INSERT INTO RALVANO_unit_accessory VALUES('FCZ200','VCZ',0),('FCZ300','VCZ',0);
CREATE TABLE RALVANO_unit_accessory_constraints(family TEXT, size TEXT, version TEXT, accessory TEXT, accessory_constraint_1 TEXT, accessory_constraint_2 TEXT,
  accessory_constraint_3 TEXT, accessory_constraint_4 TEXT, accessory_constraint_5 TEXT);
CREATE TABLE RALVANO_unit_rate(item TEXT, rate_ita REAL, rate_est REAL);
INSERT INTO RALVANO_unit_rate VALUES('FCZ200',412,433),('FCZ300',468,491);
CREATE TABLE RALVANO_general_noise_rating(nr INTEGER, frequency INTEGER, db REAL);
-- Items matched by ItemMatch (LIKE) are shown only to the users listed (Generic.FilterTableFromUserID; WhatHide 0: selection).
CREATE TABLE FilterUsers(ItemMatch TEXT, WhatHide INTEGER, UserID INTEGER);
INSERT INTO FilterUsers VALUES('FCZ3%',0,1001);

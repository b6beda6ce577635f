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

-- part-config: the fan-coil tables with the columns DBManager and UnitVersion read: tipo_unita only on the performance
-- rows (their join names it unqualified), default_performance on the unit rows; coefficients left NULL read as 0.
DROP TABLE RALVANO_unit;
CREATE TABLE RALVANO_unit(id_performance_user TEXT, item TEXT, item_2 TEXT, item_3 TEXT, item_4 TEXT, item_5 TEXT, family TEXT, size TEXT, version TEXT,
  tipo_impianto TEXT, voltage_frequency TEXT, height REAL, length REAL, depth REAL, flag01 TEXT, default_performance INTEGER);
INSERT INTO RALVANO_unit VALUES('FCZ200','FCZ200','VCZ','','','','FCZ','200','V','2T','230/50/1',548,640,224,'E',1),
('FCZ300','FCZ300','','','','','FCZ','300','V','2T','230/50/1',548,870,224,'',1);
DELETE FROM RALVANO_unit_installation_type;
INSERT INTO RALVANO_unit_installation_type VALUES('FCZ200','FCZ200','VCZ','','','','FLSTAN'),('FCZ300','FCZ300','','','','','FLSTAN');
INSERT INTO RALVANO_unit_rate VALUES('VCZ',64,70);
DROP TABLE RalvaNo_unit_performance;
CREATE TABLE RalvaNo_unit_performance(id_performance_user TEXT, unita TEXT, modello TEXT, voltage_frequency TEXT, tipo_unita TEXT, tipo_motore TEXT, tipo_impianto TEXT, effic_filtro TEXT, acc_batteria TEXT, acc_kit_valvola TEXT, acc_filtro TEXT, speed INTEGER, v_nom_preval REAL, cool_pct REAL, cool_pcs REAL, cool_qw REAL, cool_dp REAL, cool_port_aria REAL, cool_pct_min REAL, cool_pct_max REAL, cool_pcs_min REAL, cool_pcs_max REAL, heat_70_ph REAL, heat_70_qw REAL, heat_70_dp REAL, heat_70_port_aria REAL, heat_70_pmin REAL, heat_70_pmax REAL, risc_pot_elettr_resist REAL, portata_min REAL, portata_max REAL, port_aria_curva_max REAL, prev_aria_curva_max REAL, battery_main_circuit REAL, battery_main_diameter REAL, battery_second_circuit REAL, battery_second_diameter REAL, sound_no_freq TEXT,
  coeff_corr_pot_t_pa_a REAL, coeff_corr_pot_t_pa_b REAL, coeff_corr_pot_t_pa_c REAL, coeff_corr_pot_t_pa_d REAL, coeff_corr_pot_t_pa_e REAL, coeff_corr_pot_s_pa_a REAL, coeff_corr_pot_s_pa_b REAL, coeff_corr_pot_s_pa_c REAL, coeff_corr_pot_s_pa_d REAL, coeff_corr_pot_s_pa_e REAL, coeff_corr_pot_t_risc_pa_a REAL, coeff_corr_pot_t_risc_pa_b REAL, coeff_corr_pot_t_risc_pa_c REAL, coeff_corr_pot_t_risc_pa_d REAL, coeff_corr_pot_t_risc_pa_e REAL, pl_v1_a REAL, pl_v1_b REAL, pl_v1_c REAL, pl_v1_d REAL, pl_v2_a REAL, pl_v2_b REAL, pl_v2_c REAL, pl_v2_d REAL, pl_v3_a REAL, pl_v3_b REAL, pl_v3_c REAL, pl_v3_d REAL, pl_v4_a REAL, pl_v4_b REAL, pl_v4_c REAL, pl_v4_d REAL, pl_v5_a REAL, pl_v5_b REAL, pl_v5_c REAL, pl_v5_d REAL, pl_v6_a REAL, pl_v6_b REAL, pl_v6_c REAL, pl_v6_d REAL, pl_v7_a REAL, pl_v7_b REAL, pl_v7_c REAL, pl_v7_d REAL, pl_v8_a REAL, pl_v8_b REAL, pl_v8_c REAL, pl_v8_d REAL, pl_v9_a REAL, pl_v9_b REAL, pl_v9_c REAL, pl_v9_d REAL, pot_sonora_coeff_a REAL, pot_sonora_coeff_b REAL, pot_sonora_coeff_c REAL, pot_sonora_coeff_d REAL, pot_sonora_coeff_e REAL, pot_sonora_coeff_f REAL, pot_sonora_coeff_g REAL, pot_sonora_coeff_h REAL, pot_sonora_coeff_i REAL, pot_sonora_coeff_j REAL, pot_elettr_v1_coeff_a REAL, pot_elettr_v1_coeff_b REAL, pot_elettr_v1_coeff_c REAL, pot_elettr_v2_coeff_a REAL, pot_elettr_v2_coeff_b REAL, pot_elettr_v2_coeff_c REAL, pot_elettr_v3_coeff_a REAL, pot_elettr_v3_coeff_b REAL, pot_elettr_v3_coeff_c REAL, pot_elettr_v4_coeff_a REAL, pot_elettr_v4_coeff_b REAL, pot_elettr_v4_coeff_c REAL, pot_elettr_v5_coeff_a REAL, pot_elettr_v5_coeff_b REAL, pot_elettr_v5_coeff_c REAL, pot_elettr_v6_coeff_a REAL, pot_elettr_v6_coeff_b REAL, pot_elettr_v6_coeff_c REAL, pot_elettr_v7_coeff_a REAL, pot_elettr_v7_coeff_b REAL, pot_elettr_v7_coeff_c REAL, pot_elettr_v8_coeff_a REAL, pot_elettr_v8_coeff_b REAL, pot_elettr_v8_coeff_c REAL, pot_elettr_v9_coeff_a REAL, pot_elettr_v9_coeff_b REAL, pot_elettr_v9_coeff_c REAL);
INSERT INTO RalvaNo_unit_performance(id_performance_user, unita, modello, voltage_frequency, tipo_unita, tipo_motore, tipo_impianto, effic_filtro, speed,
  cool_pct, cool_pcs, cool_qw, cool_dp, cool_port_aria, heat_70_ph, heat_70_qw, heat_70_dp, heat_70_port_aria, portata_min, portata_max)
VALUES('FCZ200','1','FCZ200','230/50/1','FLSTAN','PL','2T','G2',3,1.9,1.5,330,8.1,340,4.6,330,7.0,340,150,600),
('FCZ300','1','FCZ300','230/50/1','FLSTAN','PL','2T','G2',3,2.9,2.2,500,11.9,520,6.8,500,10.2,520,200,900);
-- part-t-fcdcrc: what the fan-coil screen calculates FCZ200 with: three speeds (air flows pl_v1..3_d, m3/h), total and
-- sensible cooling and heating capacity against air flow (W = slope x m3/h, rated at the top speed), one conversion
-- coefficient each for cooling and heating (1 at 7/12 °C water, 19/27 °C air; 45/40 °C water, 20 °C air).
UPDATE RalvaNo_unit_performance SET pl_v1_d = 200, pl_v2_d = 300, pl_v3_d = 380, coeff_corr_pot_t_pa_d = 5, coeff_corr_pot_s_pa_d = 4,
  coeff_corr_pot_t_risc_pa_d = 8, cool_port_aria = 380, heat_70_port_aria = 380 WHERE id_performance_user = 'FCZ200';
INSERT INTO RalvaNo_coeff_conv_potenza VALUES('RAFFR',7,5,19,27,1,1),('RISC',45,5,13.8,20,1,0);
-- A second size every user sees (FCZ400; FCZ300 stays shown to user 1001 only), speeds, capacities, absorbed power
-- (W per speed, pot_elettr_v*_coeff_c) and sound power (dB(A) = a + b x m3/h) for each size, and conversion coefficients
-- over a range of water and air temperatures (cooling: ptot falls with the inlet water and the water difference and rises
-- with the wet bulb, rst rises with the dry bulb; heating: ptot follows the mean water temperature less the air's). Heating
-- 6 W per m3/h at 45/40 °C (FCZ200's 8 heated the air above the water).
INSERT INTO RALVANO_unit VALUES('FCZ400','FCZ400','','','','','FCZ','400','V','2T','230/50/1',548,1080,224,'',1);
INSERT INTO CrossReference VALUES('FCZ','FCZ400');
INSERT INTO RALVANO_unit_installation_type VALUES('FCZ400','FCZ400','','','','','FLSTAN');
INSERT INTO RALVANO_unit_rate VALUES('FCZ400',531,557);
INSERT INTO RALVANO_unit_accessory VALUES('FCZ400','VCZ',0);
INSERT INTO RalvaNo_unit_performance(id_performance_user, unita, modello, voltage_frequency, tipo_unita, tipo_motore, tipo_impianto, effic_filtro, speed,
  cool_pct, cool_pcs, cool_qw, cool_dp, cool_port_aria, heat_70_ph, heat_70_qw, heat_70_dp, heat_70_port_aria, portata_min, portata_max)
VALUES('FCZ400','1','FCZ400','230/50/1','FLSTAN','PL','2T','G2',3,4.0,3.1,690,14.0,680,9.2,690,12.0,680,300,1200);
UPDATE RalvaNo_unit_performance SET coeff_corr_pot_t_risc_pa_d = 6, pot_elettr_v1_coeff_c = 12, pot_elettr_v2_coeff_c = 18, pot_elettr_v3_coeff_c = 25,
  pot_sonora_coeff_a = 20, pot_sonora_coeff_b = 0.1, acc_kit_valvola = 'open_all' WHERE id_performance_user = 'FCZ200';
UPDATE RalvaNo_unit_performance SET pl_v1_d = 300, pl_v2_d = 420, pl_v3_d = 520, coeff_corr_pot_t_pa_d = 5.6, coeff_corr_pot_s_pa_d = 4.3,
  coeff_corr_pot_t_risc_pa_d = 6, cool_port_aria = 520, heat_70_port_aria = 520, pot_elettr_v1_coeff_c = 15, pot_elettr_v2_coeff_c = 22,
  pot_elettr_v3_coeff_c = 30, pot_sonora_coeff_a = 22, pot_sonora_coeff_b = 0.07 WHERE id_performance_user = 'FCZ300';
UPDATE RalvaNo_unit_performance SET pl_v1_d = 400, pl_v2_d = 550, pl_v3_d = 680, coeff_corr_pot_t_pa_d = 5.9, coeff_corr_pot_s_pa_d = 4.5,
  coeff_corr_pot_t_risc_pa_d = 6.2, pot_elettr_v1_coeff_c = 20, pot_elettr_v2_coeff_c = 30, pot_elettr_v3_coeff_c = 42,
  pot_sonora_coeff_a = 24, pot_sonora_coeff_b = 0.05 WHERE id_performance_user = 'FCZ400';
INSERT INTO RalvaNo_coeff_conv_potenza VALUES('RAFFR',7,5,17,25,0.88,1.0),('RAFFR',7,5,17,27,0.88,1.08),('RAFFR',7,5,19,25,1.0,0.92),
('RAFFR',7,8,17,25,0.79,1.0),('RAFFR',7,8,17,27,0.79,1.08),('RAFFR',7,8,19,25,0.91,0.92),('RAFFR',7,8,19,27,0.91,1.0),
('RAFFR',12,5,17,25,0.58,1.1),('RAFFR',12,5,17,27,0.58,1.18),('RAFFR',12,5,19,25,0.7,1.02),('RAFFR',12,5,19,27,0.7,1.1),
('RAFFR',12,8,17,25,0.49,1.1),('RAFFR',12,8,17,27,0.49,1.18),('RAFFR',12,8,19,25,0.61,1.02),('RAFFR',12,8,19,27,0.61,1.1),
('RISC',45,5,13.8,15,1.2222,0),('RISC',45,10,13.8,15,1.1111,0),('RISC',45,10,13.8,20,0.8889,0),('RISC',70,5,13.8,15,2.3333,0),
('RISC',70,5,13.8,20,2.1111,0),('RISC',70,10,13.8,15,2.2222,0),('RISC',70,10,13.8,20,2.0,0);
-- The heat-recovery unit's water plenum coil up to size 350 (REPURO.SetupPlenum reads UL16P by item, not ducted):
-- capacities against air flow as the fan coils' (W = slope x m3/h; cooling total and sensible at 7/12 °C water and
-- 27/19 °C air, heating at 45/40 °C water and 20 °C air), nominal water flows (l/h) and drops (kPa).
INSERT INTO RALVANO_unit VALUES('UL16P','UL16P','','','','','UL','16','P',NULL,'230/50/1',0,0,0,'',1);
INSERT INTO RalvaNo_unit_performance(id_performance_user, unita, modello, voltage_frequency, tipo_unita, tipo_motore, cool_qw, cool_dp,
  heat_70_qw, heat_70_dp, coeff_corr_pot_t_pa_d, coeff_corr_pot_s_pa_d, coeff_corr_pot_t_risc_pa_d)
VALUES('UL16P','1','UL16P','230/50/1','NO_DUCT','PL',800,15,400,6,6,4.5,5);

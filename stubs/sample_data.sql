-- Sample data for a start here with the SQL Server stand-in (not part of the schema): one EL
-- workstation with its idle row and attributes, grade folders A (good) and B (NG), a user, IV and
-- M10 welding visits, a packed serial, 叠层返修 defect types, and the EL tester's local database.
USE mes_main
GO
INSERT INTO dbo.config_workstation (wks_id, process_code, wks_desc) VALUES
    ('ELT01', 'EL', N'EL测试站01'), ('HJ01', 'M10', N'焊接机01');
INSERT INTO dbo.config_workstation_idle (wks_id, idle_flag, last_update, last_user, username, ip) VALUES
    ('ELT01', 1, NULL, '', '', '');
INSERT INTO dbo.trace_workstation_visit (serial_nbr, wks_id) VALUES ('SN1001', 'HJ01');
INSERT INTO dbo.assembly_status (serial_nbr, pallet_nbr) VALUES ('SN1001', NULL), ('SN9001', 'P0001');
INSERT INTO dbo.config_defect_group (defect_group_id, defect_group_name) VALUES (1, N'叠层返修'), (2, N'其他');
INSERT INTO dbo.config_defect_type (defect_type_id, defect_type_name, defect_group_id, active_flag) VALUES
    (101, N'隐裂', 1, 1), (102, N'断栅', 1, 1), (201, N'脏污', 2, 1);
GO

USE mes_level2_iface
GO
INSERT INTO dbo.config_elgrade_mapping (wks_id, dir_name, el_grade) VALUES ('ELT01', 'A', 'A'), ('ELT01', 'B', 'B');
INSERT INTO dbo.config_wks_attribute (wks_id, parm_name, parm_value_string, parm_value_date, parm_value_int) VALUES
    ('ELT01', 'FTP_SERVER', '127.0.0.1', NULL, NULL),
    ('ELT01', 'PIC_TYPE', 'jpg', NULL, NULL),
    ('ELT01', 'WKS_TYPE', 'EL', NULL, NULL),
    ('ELT01', 'BACKUP_DIR', '/tmp/uploadel/backup', NULL, NULL);
INSERT INTO dbo.iv (serial_nbr, pmax, ipm) VALUES ('SN1001', 412.53, 9.812);
GO

USE mes_auth
GO
INSERT INTO dbo.users (username, password, nickname, station_code) VALUES ('op01', '123456', N'操作员01', 'ELT01');
GO

CREATE DATABASE el_local
GO
USE el_local
GO
CREATE TABLE dbo.el_defect (
    LOT_ID nvarchar(30) NOT NULL,
    JTH nvarchar(20) NOT NULL,
    TIME datetime NULL,
    BLX nvarchar(50) NULL,
    BLWZ nvarchar(20) NULL
);
INSERT INTO dbo.el_defect (LOT_ID, JTH, TIME, BLX, BLWZ) VALUES
    ('SN1002', 'EL01', '2026-12-01 08:30:00', N'隐裂', 'A3'),
    ('SN1002', 'EL01', '2026-12-01 08:30:05', N'断栅', 'B5'),
    ('SN1003', 'EL01', '2026-12-01 09:00:00', N'未知缺陷', 'C1');
GO

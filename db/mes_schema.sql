-- The MES databases of the EL upload station: only the tables and columns that the station reads
-- or writes. Plain T-SQL, batches separated by GO.
CREATE DATABASE mes_main
GO
CREATE DATABASE mes_level2_iface
GO
CREATE DATABASE mes_auth
GO

USE mes_main
GO
CREATE TABLE dbo.assembly_status (
    serial_nbr nvarchar(30) NOT NULL PRIMARY KEY,
    pallet_nbr nvarchar(30) NULL
);
CREATE TABLE dbo.config_workstation (
    wks_id nvarchar(30) NOT NULL PRIMARY KEY,
    process_code nvarchar(20) NOT NULL,
    wks_desc nvarchar(100) NULL
);
CREATE TABLE dbo.config_workstation_idle (
    wks_id nvarchar(30) NOT NULL PRIMARY KEY,
    idle_flag tinyint NOT NULL,
    last_update datetime NULL,
    last_user nvarchar(50) NOT NULL,
    username nvarchar(50) NULL,
    ip nvarchar(50) NULL
);
CREATE TABLE dbo.trace_workstation_visit (
    serial_nbr nvarchar(30) NOT NULL,
    wks_id nvarchar(30) NOT NULL
);
CREATE TABLE dbo.config_defect_group (
    defect_group_id int NOT NULL PRIMARY KEY,
    defect_group_name nvarchar(100) NOT NULL
);
CREATE TABLE dbo.config_defect_type (
    defect_type_id int NOT NULL PRIMARY KEY,
    defect_type_name nvarchar(100) NOT NULL,
    defect_group_id int NOT NULL,
    active_flag tinyint NOT NULL
);
CREATE TABLE dbo.defects (
    serial_nbr nvarchar(30) NOT NULL,
    wks_id nvarchar(30) NOT NULL,
    create_date datetime NOT NULL,
    defect_type_id int NOT NULL,
    defect_position nvarchar(50) NULL
);
GO

USE mes_level2_iface
GO
CREATE TABLE dbo.config_elgrade_mapping (
    wks_id nvarchar(30) NOT NULL,
    dir_name nvarchar(100) NOT NULL,
    el_grade nvarchar(20) NOT NULL,
    PRIMARY KEY (wks_id, dir_name)
);
CREATE TABLE dbo.el_hist (
    serial_nbr nvarchar(30) NOT NULL,
    wks_id nvarchar(30) NOT NULL,
    wks_visit_date datetime NOT NULL,
    el_grade nvarchar(20) NULL,
    process_code nvarchar(20) NULL,
    el_path nvarchar(255) NULL,
    operator nvarchar(50) NULL
);
CREATE TABLE dbo.config_wks_attribute (
    wks_id nvarchar(30) NOT NULL,
    parm_name nvarchar(50) NOT NULL,
    parm_value_string nvarchar(255) NULL,
    parm_value_date datetime NULL,
    parm_value_int int NULL,
    PRIMARY KEY (wks_id, parm_name)
);
CREATE TABLE dbo.iv (
    serial_nbr nvarchar(30) NOT NULL,
    pmax decimal(10, 2) NULL,
    ipm decimal(10, 3) NULL
);
GO

USE mes_auth
GO
CREATE TABLE dbo.users (
    username nvarchar(50) NOT NULL PRIMARY KEY,
    password nvarchar(50) NOT NULL,
    nickname nvarchar(50) NULL,
    station_code nvarchar(30) NULL
);
GO

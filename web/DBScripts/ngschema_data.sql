-- Rows of a new company's catalog after ngschema.txt (db/*.sql, made by scripts/start-site.sh), one
-- statement a line: the users admin, update_user and view_user whose sign-ins PageFunctionsCustom
-- writes to ngcompanyuser (afadmin comes with db/seed.sql), with the administrator and clerk roles;
-- the company register is the master catalog's: no copy of its servers, users or menus here.
DELETE FROM ngcompanyserver
DELETE FROM ngcompanyuser
DELETE FROM sy_rol_acc WHERE menu_id IN (115, 116)
INSERT INTO sy_usr (af_row_id, user_id, password, first_name, last_name, theme, active, title, custodian_filter, time_zone, currency_id) VALUES ('650a333596bbf348', 'admin', 'N5w7Za26AuG20ROGIu6vKg==', 'Company', 'Administrator', 'LightBlueTheme', 1, 'Administrator', 'ar', 'UTC', 'USD')
INSERT INTO sy_usr (af_row_id, user_id, password, first_name, last_name, theme, active, title, custodian_filter, time_zone, currency_id) VALUES ('ea5ab41af276215a', 'update_user', 'TOKyKKg7RwlZkZFbmYlTCw==', 'Update', 'User', 'LightBlueTheme', 1, 'Clerk', 'ar', 'UTC', 'USD')
INSERT INTO sy_usr (af_row_id, user_id, password, first_name, last_name, theme, active, title, custodian_filter, time_zone, currency_id) VALUES ('322d53926d947f73', 'view_user', 'TOKyKKg7RwlZkZFbmYlTCw==', 'View', 'User', 'LightBlueTheme', 1, 'Clerk', 'ar', 'UTC', 'USD')
INSERT INTO sy_usr_rol (af_row_id, user_id, role_id) VALUES ('cc0000000000c001', '650a333596bbf348', 'e7029dafbe379f85')
INSERT INTO sy_usr_rol (af_row_id, user_id, role_id) VALUES ('cc0000000000c002', 'ea5ab41af276215a', 'c1e5a0b2d3f40e02')
INSERT INTO sy_usr_rol (af_row_id, user_id, role_id) VALUES ('cc0000000000c003', '322d53926d947f73', 'c1e5a0b2d3f40e02')

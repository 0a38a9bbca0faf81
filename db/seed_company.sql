-- Companies (sign-in with a company id, security.SaaSUserAuthenticate; provisioning,
-- PageFunctionsCustom): two companies on the SQL Server stand-in, their catalogs made at the first
-- start from the folders db/acme_data and db/oldco_data (db/*.sql, then the folder's own files).
-- "acme" is at the current version 3.0.1.53; "oldco" at 3.0.1.6 lacks ap_customer.credit_limit,
-- which the upgrade scripts 3.0.1.9 (column) and 3.0.1.10 (values) bring at its first sign-in.
-- Company users: afadmin (password Admin#Pass1) in both, clerk (Clerk#Pass1) in acme.
-- The pages "Companies" (ps_company) and "Company servers" (ps_company_server) under
-- Administration register a company and provision its catalog; the server field defaults to the
-- system variable company_db_server.

INSERT INTO ngcompany (af_row_id, company_id) VALUES ('cc00000000000001', 'acme'), ('cc00000000000002', 'oldco');
INSERT INTO ngcompanyserver (af_row_id, company_id, server, dbname, dbuser, dbpassword, company_version) VALUES
    ('cc00000000000011', 'cc00000000000001', '127.0.0.1,14330', 'acme_data', 'sa', 'XshfghHp7xjDc9+FCVDw6g==', '3.0.1.53'),
    ('cc00000000000012', 'cc00000000000002', '127.0.0.1,14330', 'oldco_data', 'sa', 'XshfghHp7xjDc9+FCVDw6g==', '3.0.1.6');
INSERT INTO ngcompanyuser (af_row_id, company_id, user_id, password) VALUES
    ('e51e0327224a2eb9', 'acme', 'afadmin', 'N5w7Za26AuG20ROGIu6vKg=='),
    ('c1e5a0b2d3f40e01', 'acme', 'clerk', 'TOKyKKg7RwlZkZFbmYlTCw=='),
    ('e51e0327224a2eb9', 'oldco', 'afadmin', 'N5w7Za26AuG20ROGIu6vKg==');
INSERT INTO upgrade_scripts (af_row_id, version, ddl_script, dml_script, additional_script) VALUES
    ('cc00000000000021', '3.0.1.2', 'ALTER TABLE ap_customer ADD category nvarchar(16)', NULL, NULL),
    ('cc00000000000022', '3.0.1.9', 'ALTER TABLE ap_customer ADD credit_limit int', NULL, NULL),
    ('cc00000000000023', '3.0.1.10', NULL, 'UPDATE ap_customer SET credit_limit = 5000 WHERE credit_limit IS NULL', NULL);

-- Objects, binds and the server setting
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes) VALUES
    ('cc00000000000101', 'ngcompany', 'ngcompany', 0, 0, 0),
    ('cc00000000000102', 'ngcompanyserver', 'ngcompanyserver', 0, 0, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary) VALUES
    ('cc00000000000111', 'cc00000000000101', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('cc00000000000112', 'cc00000000000101', 'company_id', 'Company id', 'TX', '100', 2, 0, 1),
    ('cc00000000000121', 'cc00000000000102', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('cc00000000000122', 'cc00000000000102', 'company_id', 'Company', 'TX', '100', 2, 0, 1),
    ('cc00000000000123', 'cc00000000000102', 'server', 'Server', 'TX', '255', 3, 0, 0),
    ('cc00000000000124', 'cc00000000000102', 'dbname', 'Database', 'TX', '128', 4, 0, 1),
    ('cc00000000000125', 'cc00000000000102', 'dbuser', 'Server login', 'TX', '128', 5, 0, 0),
    ('cc00000000000126', 'cc00000000000102', 'dbpassword', 'Login password', 'TX', '255', 6, 0, 0),
    ('cc00000000000127', 'cc00000000000102', 'company_version', 'Version', 'TX', '20', 7, 0, 0);
INSERT INTO sy_bnd (af_row_id, bind_id, bind_text, bind_value, bind_table, include_empty_value, is_security_applied)
VALUES ('cc00000000000131', 7101, 'company_id', 'af_row_id', 'ngcompany', 1, 0);
INSERT INTO sy_var (af_row_id, sy_var_name, sy_var_type, sy_var_value, sy_var_defaultvalue)
VALUES ('cc00000000000132', 'company_db_server', 'CO', '127.0.0.1,14330', '127.0.0.1,14330');

-- Page sets, pages and controls
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES
    ('cc00000000000201', 'ps_company', 'Companies'),
    ('cc00000000000202', 'ps_company_server', 'Company servers');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled) VALUES
    ('cc00000000000211', 'p_ngcompany', 'Company', 'ngcompany', 'ngcompany', 'Companies that sign in with their company id.', 0, 0, '1', 1, 0, 0),
    ('cc00000000000212', 'p_ngcompanyserver', 'Company server', 'ngcompanyserver', 'ngcompanyserver', 'Saving a new company server creates the company''s database and logins.', 0, 0, '1', 1, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name) VALUES
    ('cc00000000000221', 'cc00000000000201', 'p_ngcompany', 1, 'ngcompany', 'Company'),
    ('cc00000000000222', 'cc00000000000202', 'p_ngcompanyserver', 1, 'ngcompanyserver', 'Company server');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, is_section, is_seq_control, read_only, default_value) VALUES
    ('cc00000000000231', 'cc00000000000211', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', 0, 0, 0, NULL),
    ('cc00000000000232', 'cc00000000000211', 'company_id', 'company_id', 'Company id', 'TB', 'TX', NULL, 1, 2, '', 0, 0, 0, NULL),
    ('cc00000000000241', 'cc00000000000212', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', 0, 0, 0, NULL),
    ('cc00000000000242', 'cc00000000000212', 'company_id', 'company_id', 'Company', 'DD', 'TX', 7101, 1, 2, '', 0, 0, 0, NULL),
    ('cc00000000000243', 'cc00000000000212', 'server', 'server', 'Server', 'TB', 'TX', NULL, 1, 3, '', 0, 0, 0, '{!company_db_server}'),
    ('cc00000000000244', 'cc00000000000212', 'dbname', 'dbname', 'Database', 'TB', 'TX', NULL, 1, 4, '', 0, 0, 0, NULL),
    ('cc00000000000245', 'cc00000000000212', 'dbuser', 'dbuser', 'Server login', 'TB', 'TX', NULL, 1, 5, '', 0, 0, 0, NULL),
    ('cc00000000000246', 'cc00000000000212', 'dbpassword', 'dbpassword', 'Login password', 'PW', 'TX', NULL, 1, 6, '', 0, 0, 0, NULL),
    ('cc00000000000247', 'cc00000000000212', 'company_version', 'company_version', 'Version', 'TB', 'TX', NULL, 1, 7, '', 0, 0, 0, '3.0.1.53');
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('cc00000000000251', 'cc00000000000201', 'p_ngcompany', 'company_id', 'Company id', 1, 1, 0),
    ('cc00000000000252', 'cc00000000000202', 'p_ngcompanyserver', 'company_id', 'Company', 1, 1, 0),
    ('cc00000000000253', 'cc00000000000202', 'p_ngcompanyserver', 'server', 'Server', 1, 2, 0),
    ('cc00000000000254', 'cc00000000000202', 'p_ngcompanyserver', 'dbname', 'Database', 1, 3, 0),
    ('cc00000000000255', 'cc00000000000202', 'p_ngcompanyserver', 'company_version', 'Version', 1, 4, 0);

-- Menus under Administration, for the administrator role
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active) VALUES
    ('cc00000000000301', 115, 110, 5, 'Companies', 'ps_company', NULL, '1', '1', 1),
    ('cc00000000000302', 116, 110, 6, 'Company servers', 'ps_company_server', NULL, '1', '1', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES
    ('cc00000000000311', 'e7029dafbe379f85', 115, 1),
    ('cc00000000000312', 'e7029dafbe379f85', 116, 1);
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner]) VALUES
    ('cc00000000000321', 'e7029dafbe379f85', 'ngcompany', 1, 1, 1, 1, 1),
    ('cc00000000000322', 'e7029dafbe379f85', 'ngcompanyserver', 1, 1, 1, 1, 1);

-- Audit columns of the rows above
UPDATE ngcompany SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE ngcompanyserver SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
GO

-- Rows for the add/view/edit/copy form (DynamicScreen.aspx): the object "contact" (table
-- ap_contact) whose page p_contact uses each control type: auto-number, text (required and
-- unique), e-mail, masked text, text area, check box, drop-down, extended drop-down, date,
-- date-time, currency, password, the owner lookup and a master/detail key to the list's customer
-- object. Its page set ps_contact opens from the menu "Contacts". A second user "planner"
-- (administrator role, time zone +5.30) signs in with the password Clerk#Pass1.

CREATE TABLE ap_contact (
    af_row_id nvarchar(16), contact_no int, contact_name nvarchar(50), email nvarchar(100), phone nvarchar(20),
    remarks nvarchar(max), active bit, time_zone nvarchar(50), start_date datetime, meeting_at datetime,
    budget decimal(18,4), pin nvarchar(255), customer_id nvarchar(16), referred_by nvarchar(16), city nvarchar(50),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Object, attributes, master/detail key and rights
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes)
VALUES ('f07a000000000001', 'contact', 'ap_contact', 0, 0, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary, object_tooltip) VALUES
    ('f07a000000000101', 'f07a000000000001', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0, NULL),
    ('f07a000000000102', 'f07a000000000001', 'contact_no', 'contact_no', 'AN', NULL, 2, 0, 0, 'Given on save'),
    ('f07a000000000103', 'f07a000000000001', 'contact_name', 'contact_name', 'TX', '50', 3, 0, 1, 'Name of the contact'),
    ('f07a000000000104', 'f07a000000000001', 'email', 'email', 'TX', '100', 4, 0, 0, NULL),
    ('f07a000000000105', 'f07a000000000001', 'phone', 'phone', 'TX', '20', 5, 0, 0, NULL),
    ('f07a000000000106', 'f07a000000000001', 'remarks', 'remarks', 'TX', '', 6, 0, 0, NULL),
    ('f07a000000000107', 'f07a000000000001', 'active', 'active', 'BO', NULL, 7, 0, 0, NULL),
    ('f07a000000000108', 'f07a000000000001', 'time_zone', 'time_zone', 'TX', '50', 8, 0, 0, NULL),
    ('f07a000000000109', 'f07a000000000001', 'start_date', 'start_date', 'DA', NULL, 9, 0, 0, NULL),
    ('f07a000000000110', 'f07a000000000001', 'meeting_at', 'meeting_at', 'DT', NULL, 10, 0, 0, NULL),
    ('f07a000000000111', 'f07a000000000001', 'budget', 'budget', 'CU', NULL, 11, 0, 0, NULL),
    ('f07a000000000112', 'f07a000000000001', 'pin', 'pin', 'TX', '255', 12, 0, 0, NULL),
    ('f07a000000000113', 'f07a000000000001', 'customer_id', 'customer_id', 'TX', '16', 13, 0, 0, NULL),
    ('f07a000000000114', 'f07a000000000001', 'referred_by', 'referred_by', 'TX', '16', 14, 0, 0, NULL),
    ('f07a000000000115', 'f07a000000000001', 'city', 'city', 'TX', '50', 15, 0, 0, NULL),
    ('f07a000000000116', 'f07a000000000001', 'owner_id', 'owner_id', 'TX', '16', 16, 0, 0, NULL),
    ('f07a000000000117', 'f07a000000000001', 'created_by', 'created_by', 'TX', '16', 17, 0, 0, NULL),
    ('f07a000000000118', 'f07a000000000001', 'created_at', 'created_at', 'DT', NULL, 18, 0, 0, NULL),
    ('f07a000000000119', 'f07a000000000001', 'modified_by', 'modified_by', 'TX', '16', 19, 0, 0, NULL),
    ('f07a000000000120', 'f07a000000000001', 'modified_at', 'modified_at', 'DT', NULL, 20, 0, 0, NULL);
INSERT INTO sy_obj_mas_detail (af_row_id, object_id, master_obj, attrib_id, attrib_name, display_att)
VALUES ('f07a000000000201', 'f07a000000000001', 'customer', 'customer_id', 'Customer', 'customer_name');
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner])
VALUES ('f07a000000000301', 'e7029dafbe379f85', 'contact', 1, 1, 1, 1, 1);

-- Binds: time zones with their offsets (drop-down and its value list) and customers (extended drop-down)
INSERT INTO sy_bnd (af_row_id, bind_id, bind_text, bind_value, bind_table, additional_fields, include_empty_value, is_security_applied) VALUES
    ('f07a000000000401', 7001, 'timezone_id', 'timezone_id', 'sy_timezone', 'utc_offset', 1, 0),
    ('f07a000000000402', 7002, 'customer_name', 'af_row_id', 'ap_customer', NULL, 1, 0);

-- Extended drop-down items (--Add--, --Search--, --Type--)
INSERT INTO sy_acr (af_row_id, acr_id) VALUES ('e72dc66101a78b18', 105);
INSERT INTO sy_acr_mem (af_row_id, acr_id, mem_id, mem_name, mem_value1, mem_seq) VALUES
    ('f07a000000000501', 'e72dc66101a78b18', 'ADD', '--Add--', 'true', 1),
    ('f07a000000000502', 'e72dc66101a78b18', 'SRH', '--Search--', 'true', 2),
    ('f07a000000000503', 'e72dc66101a78b18', 'TYP', '--Type--', 'true', 3);

-- Mask of the phone number and a system variable for a default value
INSERT INTO sy_format_masks (af_row_id, type, mask_string, prompt_character, accept_negative, auto_complete,
    message_validator_tip, clear_mask_blur, tooltip_message, is_valid_empty, invalid_value_message, validation_expression)
VALUES ('f07a000000000601', 'None', '999-999-9999', '_', 'None', 0, 1, 0, 'Phone number: 999-999-9999', 1,
    'Phone number must look like 999-999-9999', '\d{3}-\d{3}-\d{4}');
INSERT INTO sy_var (af_row_id, sy_var_name, sy_var_type, sy_var_value, sy_var_defaultvalue)
VALUES ('f07a000000000701', 'default_city', 'CO', 'Springfield', 'Springfield');
INSERT INTO sy_timezone (af_row_id, timezone_id, utc_offset) VALUES ('f07a000000000702', 'IST', '+5.30');

-- Page set, page and controls
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES ('f07a000000000801', 'ps_contact', 'Contacts');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled)
VALUES ('f07a000000000802', 'p_contact', 'Contact', 'ap_contact', 'contact', 'People to meet at our customers.', 0, 0, '1', 2, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name)
VALUES ('f07a000000000803', 'f07a000000000801', 'p_contact', 1, 'contact', 'Contact');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, section_name, is_section, is_seq_control, read_only,
    input_mask_format, default_value) VALUES
    ('f07a000000000901', 'f07a000000000802', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000902', 'f07a000000000802', 'contact_no', 'contact_no', 'Contact no', 'AN', 'NU', NULL, 1, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000903', 'f07a000000000802', 'contact_name', 'contact_name', 'Name', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000904', 'f07a000000000802', 'customer_id', 'customer_id', 'Customer', 'TB', 'TX', NULL, 1, 4, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000905', 'f07a000000000802', 'email', 'email', 'E-mail', 'EM', 'TX', NULL, 1, 5, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000906', 'f07a000000000802', 'phone', 'phone', 'Phone', 'TB', 'TX', NULL, 1, 6, '', NULL, 0, 0, 0, 'f07a000000000601', NULL),
    ('f07a000000000907', 'f07a000000000802', 'city', 'city', 'City', 'TB', 'TX', NULL, 1, 7, '', NULL, 0, 0, 0, NULL, '{!default_city}'),
    ('f07a000000000908', 'f07a000000000802', 'active', 'active', 'Active', 'CB', 'BO', NULL, 1, 8, '', NULL, 0, 0, 0, NULL, 'true'),
    ('f07a000000000909', 'f07a000000000802', 'time_zone', 'time_zone', 'Time zone', 'DD', 'TX', 7001, 1, 9, '', 'Meeting', 0, 0, 0, NULL, NULL),
    ('f07a000000000910', 'f07a000000000802', 'start_date', 'start_date', 'Start date', 'DA', 'DA', NULL, 1, 10, '', 'Meeting', 0, 0, 0, NULL, 'CurrentDate()'),
    ('f07a000000000911', 'f07a000000000802', 'meeting_at', 'meeting_at', 'Meeting at', 'DT', 'DT', NULL, 1, 11, '', 'Meeting', 0, 0, 0, NULL, NULL),
    ('f07a000000000912', 'f07a000000000802', 'budget', 'budget', 'Budget', 'TB', 'CU', NULL, 1, 12, '', 'Meeting', 0, 0, 0, NULL, NULL),
    ('f07a000000000913', 'f07a000000000802', 'referred_by', 'referred_by', 'Referred by', 'DDE', 'TX', 7002, 1, 13, '', 'Meeting', 0, 0, 0, NULL, NULL),
    ('f07a000000000914', 'f07a000000000802', 'pin', 'pin', 'PIN', 'PW', 'TX', NULL, 1, 14, '', 'Meeting', 0, 0, 0, NULL, NULL),
    ('f07a000000000915', 'f07a000000000802', 'remarks', 'remarks', 'Remarks', 'TA', 'TX', NULL, 1, 15, '', 'Meeting', 0, 0, 0, NULL, '{@current_userid}'),
    ('f07a000000000916', 'f07a000000000802', 'owner_id', 'owner_id', 'Owner', 'TB', 'TX', 1, 1, 16, '', 'Meeting', 0, 0, 0, NULL, NULL),
    ('f07a000000000917', 'f07a000000000802', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 17, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000918', 'f07a000000000802', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 18, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000919', 'f07a000000000802', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 19, '', NULL, 0, 0, 0, NULL, NULL),
    ('f07a000000000920', 'f07a000000000802', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 20, '', NULL, 0, 0, 0, NULL, NULL);

-- List columns of the page set (DisplayGrid.aspx)
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('f07a000000001001', 'f07a000000000801', 'p_contact', 'contact_no', 'Contact no', 1, 1, 0),
    ('f07a000000001002', 'f07a000000000801', 'p_contact', 'contact_name', 'Name', 1, 2, 0),
    ('f07a000000001003', 'f07a000000000801', 'p_contact', 'email', 'E-mail', 1, 3, 0);

-- Menu "Contacts" under Sales, for the administrator role
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active)
VALUES ('f07a000000001101', 104, 100, 4, 'Contacts', 'ps_contact', NULL, '1', '1', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES ('f07a000000001102', 'e7029dafbe379f85', 104, 1);

-- User "planner": administrator role, time zone IST
INSERT INTO sy_usr (af_row_id, user_id, password, first_name, last_name, theme, active, title, custodian_filter, time_zone, currency_id)
VALUES ('f07a000000001201', 'planner', 'TOKyKKg7RwlZkZFbmYlTCw==', 'Paul', 'Planner', 'BlueTheme', 1, 'Planner', 'ar', 'IST', 'USD');
INSERT INTO sy_usr_rol (af_row_id, user_id, role_id) VALUES ('f07a000000001202', 'f07a000000001201', 'e7029dafbe379f85');

-- Audit columns of the rows above
UPDATE sy_obj SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE af_row_id LIKE 'f07a%';
UPDATE sy_obj_att SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE af_row_id LIKE 'f07a%';
UPDATE sy_pg_ctr SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE af_row_id LIKE 'f07a%';
UPDATE sy_usr SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE af_row_id LIKE 'f07a%';
GO

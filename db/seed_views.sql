-- Tree and category views (DisplayGrid.aspx, view Tree / Category): two objects with one page each.
-- Departments (ps_department, menu "Departments") refer to their parent by parent_code = the
-- parent's dept_code; the tree mode takes parent_code as parent and dept_code as child field. Three
-- roots; Sales has 12 sub-departments (10 a page, so "More.." holds 2), North has two teams. The
-- departments have no owner but the root "Archive" (parent_code '', owner afadmin), which clerk's
-- owner filter (own rows and rows without owner) hides; clerk may read departments.
-- Tasks (ps_task, menu "Tasks") are grouped by status: Open 12, In progress 11, Done 13 tasks, each
-- group more than one page; the column "Assigned to" shows the user id of the user bind. modified_at differs on every row (the category header query picks
-- each group's row by its latest modified_at).
CREATE TABLE ap_department (
    af_row_id nvarchar(16), dept_name nvarchar(100), dept_code nvarchar(20), parent_code nvarchar(20),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_task (
    af_row_id nvarchar(16), task_name nvarchar(100), assignee nvarchar(16), status nvarchar(20),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
INSERT INTO ap_department (af_row_id, dept_name, dept_code, parent_code, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee0d0000000001', 'Head Office', 'HO', NULL, NULL, 'e51e0327224a2eb9', '2024-03-01 09:00:00', 'e51e0327224a2eb9', '2024-03-01 09:00:00'),
    ('b7ee0d0000000002', 'Sales', 'SAL', NULL, NULL, 'e51e0327224a2eb9', '2024-03-01 09:01:00', 'e51e0327224a2eb9', '2024-03-01 09:01:00'),
    ('b7ee0d0000000003', 'Production', 'PRD', NULL, NULL, 'e51e0327224a2eb9', '2024-03-01 09:02:00', 'e51e0327224a2eb9', '2024-03-01 09:02:00'),
    ('b7ee0d0000000004', 'Sales North', 'SAL01', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:03:00', 'e51e0327224a2eb9', '2024-03-01 09:03:00'),
    ('b7ee0d0000000005', 'Sales South', 'SAL02', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:04:00', 'e51e0327224a2eb9', '2024-03-01 09:04:00'),
    ('b7ee0d0000000006', 'Sales East', 'SAL03', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:05:00', 'e51e0327224a2eb9', '2024-03-01 09:05:00'),
    ('b7ee0d0000000007', 'Sales West', 'SAL04', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:06:00', 'e51e0327224a2eb9', '2024-03-01 09:06:00'),
    ('b7ee0d0000000008', 'Sales Central', 'SAL05', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:07:00', 'e51e0327224a2eb9', '2024-03-01 09:07:00'),
    ('b7ee0d0000000009', 'Sales Coast', 'SAL06', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:08:00', 'e51e0327224a2eb9', '2024-03-01 09:08:00'),
    ('b7ee0d0000000010', 'Sales Islands', 'SAL07', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:09:00', 'e51e0327224a2eb9', '2024-03-01 09:09:00'),
    ('b7ee0d0000000011', 'Sales Mountains', 'SAL08', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:10:00', 'e51e0327224a2eb9', '2024-03-01 09:10:00'),
    ('b7ee0d0000000012', 'Sales Valley', 'SAL09', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:11:00', 'e51e0327224a2eb9', '2024-03-01 09:11:00'),
    ('b7ee0d0000000013', 'Sales Lakes', 'SAL10', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:12:00', 'e51e0327224a2eb9', '2024-03-01 09:12:00'),
    ('b7ee0d0000000014', 'Sales Harbour', 'SAL11', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:13:00', 'e51e0327224a2eb9', '2024-03-01 09:13:00'),
    ('b7ee0d0000000015', 'Sales Border', 'SAL12', 'SAL', NULL, 'e51e0327224a2eb9', '2024-03-01 09:14:00', 'e51e0327224a2eb9', '2024-03-01 09:14:00'),
    ('b7ee0d0000000016', 'North Team A', 'SAL01A', 'SAL01', NULL, 'e51e0327224a2eb9', '2024-03-01 09:15:00', 'e51e0327224a2eb9', '2024-03-01 09:15:00'),
    ('b7ee0d0000000017', 'North Team B', 'SAL01B', 'SAL01', NULL, 'e51e0327224a2eb9', '2024-03-01 09:16:00', 'e51e0327224a2eb9', '2024-03-01 09:16:00'),
    ('b7ee0d0000000018', 'Archive', 'ARC', '', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-03-01 09:17:00', 'e51e0327224a2eb9', '2024-03-01 09:17:00');
INSERT INTO ap_task (af_row_id, task_name, assignee, status, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee7a0000000001', 'Check invoices', 'e51e0327224a2eb9', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:01:00', 'e51e0327224a2eb9', '2024-04-01 08:01:00'),
    ('b7ee7a0000000002', 'Call supplier', 'c1e5a0b2d3f40e01', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:02:00', 'e51e0327224a2eb9', '2024-04-01 08:02:00'),
    ('b7ee7a0000000003', 'Update price list', 'e51e0327224a2eb9', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:03:00', 'e51e0327224a2eb9', '2024-04-01 08:03:00'),
    ('b7ee7a0000000004', 'Plan stock count', 'c1e5a0b2d3f40e01', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:04:00', 'e51e0327224a2eb9', '2024-04-01 08:04:00'),
    ('b7ee7a0000000005', 'Renew contract', 'e51e0327224a2eb9', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:05:00', 'e51e0327224a2eb9', '2024-04-01 08:05:00'),
    ('b7ee7a0000000006', 'Book transport', 'c1e5a0b2d3f40e01', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:06:00', 'e51e0327224a2eb9', '2024-04-01 08:06:00'),
    ('b7ee7a0000000007', 'Review budget', 'e51e0327224a2eb9', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:07:00', 'e51e0327224a2eb9', '2024-04-01 08:07:00'),
    ('b7ee7a0000000008', 'Order samples', 'c1e5a0b2d3f40e01', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:08:00', 'e51e0327224a2eb9', '2024-04-01 08:08:00'),
    ('b7ee7a0000000009', 'Fix web form', 'e51e0327224a2eb9', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:09:00', 'e51e0327224a2eb9', '2024-04-01 08:09:00'),
    ('b7ee7a0000000010', 'Train new staff', 'c1e5a0b2d3f40e01', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:10:00', 'e51e0327224a2eb9', '2024-04-01 08:10:00'),
    ('b7ee7a0000000011', 'Archive letters', 'e51e0327224a2eb9', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:11:00', 'e51e0327224a2eb9', '2024-04-01 08:11:00'),
    ('b7ee7a0000000012', 'Prepare offer', 'c1e5a0b2d3f40e01', 'Open', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:12:00', 'e51e0327224a2eb9', '2024-04-01 08:12:00'),
    ('b7ee7a0000000013', 'Check invoices', 'e51e0327224a2eb9', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:13:00', 'e51e0327224a2eb9', '2024-04-01 08:13:00'),
    ('b7ee7a0000000014', 'Call supplier', 'c1e5a0b2d3f40e01', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:14:00', 'e51e0327224a2eb9', '2024-04-01 08:14:00'),
    ('b7ee7a0000000015', 'Update price list', 'e51e0327224a2eb9', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:15:00', 'e51e0327224a2eb9', '2024-04-01 08:15:00'),
    ('b7ee7a0000000016', 'Plan stock count', 'c1e5a0b2d3f40e01', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:16:00', 'e51e0327224a2eb9', '2024-04-01 08:16:00'),
    ('b7ee7a0000000017', 'Renew contract', 'e51e0327224a2eb9', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:17:00', 'e51e0327224a2eb9', '2024-04-01 08:17:00'),
    ('b7ee7a0000000018', 'Book transport', 'c1e5a0b2d3f40e01', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:18:00', 'e51e0327224a2eb9', '2024-04-01 08:18:00'),
    ('b7ee7a0000000019', 'Review budget', 'e51e0327224a2eb9', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:19:00', 'e51e0327224a2eb9', '2024-04-01 08:19:00'),
    ('b7ee7a0000000020', 'Order samples', 'c1e5a0b2d3f40e01', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:20:00', 'e51e0327224a2eb9', '2024-04-01 08:20:00'),
    ('b7ee7a0000000021', 'Fix web form', 'e51e0327224a2eb9', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:21:00', 'e51e0327224a2eb9', '2024-04-01 08:21:00'),
    ('b7ee7a0000000022', 'Train new staff', 'c1e5a0b2d3f40e01', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:22:00', 'e51e0327224a2eb9', '2024-04-01 08:22:00'),
    ('b7ee7a0000000023', 'Archive letters', 'e51e0327224a2eb9', 'In progress', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:23:00', 'e51e0327224a2eb9', '2024-04-01 08:23:00'),
    ('b7ee7a0000000024', 'Check invoices', 'e51e0327224a2eb9', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:24:00', 'e51e0327224a2eb9', '2024-04-01 08:24:00'),
    ('b7ee7a0000000025', 'Call supplier', 'c1e5a0b2d3f40e01', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:25:00', 'e51e0327224a2eb9', '2024-04-01 08:25:00'),
    ('b7ee7a0000000026', 'Update price list', 'e51e0327224a2eb9', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:26:00', 'e51e0327224a2eb9', '2024-04-01 08:26:00'),
    ('b7ee7a0000000027', 'Plan stock count', 'c1e5a0b2d3f40e01', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:27:00', 'e51e0327224a2eb9', '2024-04-01 08:27:00'),
    ('b7ee7a0000000028', 'Renew contract', 'e51e0327224a2eb9', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:28:00', 'e51e0327224a2eb9', '2024-04-01 08:28:00'),
    ('b7ee7a0000000029', 'Book transport', 'c1e5a0b2d3f40e01', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:29:00', 'e51e0327224a2eb9', '2024-04-01 08:29:00'),
    ('b7ee7a0000000030', 'Review budget', 'e51e0327224a2eb9', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:30:00', 'e51e0327224a2eb9', '2024-04-01 08:30:00'),
    ('b7ee7a0000000031', 'Order samples', 'c1e5a0b2d3f40e01', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:31:00', 'e51e0327224a2eb9', '2024-04-01 08:31:00'),
    ('b7ee7a0000000032', 'Fix web form', 'e51e0327224a2eb9', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:32:00', 'e51e0327224a2eb9', '2024-04-01 08:32:00'),
    ('b7ee7a0000000033', 'Train new staff', 'c1e5a0b2d3f40e01', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:33:00', 'e51e0327224a2eb9', '2024-04-01 08:33:00'),
    ('b7ee7a0000000034', 'Archive letters', 'e51e0327224a2eb9', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:34:00', 'e51e0327224a2eb9', '2024-04-01 08:34:00'),
    ('b7ee7a0000000035', 'Prepare offer', 'c1e5a0b2d3f40e01', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:35:00', 'e51e0327224a2eb9', '2024-04-01 08:35:00'),
    ('b7ee7a0000000036', 'Clean store room', 'e51e0327224a2eb9', 'Done', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-04-01 08:36:00', 'e51e0327224a2eb9', '2024-04-01 08:36:00');
-- Objects and attributes
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000001', 'department', 'ap_department', 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000002', 'task', 'ap_task', 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000011', 'b7ee000000000001', 'dept_name', 'Department', 'TX', '100', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000012', 'b7ee000000000001', 'dept_code', 'Code', 'TX', '20', 2, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000013', 'b7ee000000000001', 'parent_code', 'Parent code', 'TX', '20', 3, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000014', 'b7ee000000000002', 'task_name', 'Task', 'TX', '100', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000015', 'b7ee000000000002', 'assignee', 'Assigned to', 'TX', '16', 2, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000016', 'b7ee000000000002', 'status', 'Status', 'TX', '20', 3, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Pages, page sets, their controls and list columns
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000021', 'p_department', 'Department', 'ap_department', 'department', 'Departments and their parents', 0, 0, '1', 2, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000022', 'p_task', 'Task', 'ap_task', 'task', 'Tasks by status', 0, 0, '1', 2, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000031', 'ps_department', 'Departments', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000032', 'ps_task', 'Tasks', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000033', 'b7ee000000000031', 'p_department', 1, 'department', 'Department', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000034', 'b7ee000000000032', 'p_task', 1, 'task', 'Task', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, is_section, is_seq_control, read_only, is_search, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000041', 'b7ee000000000021', 'dept_name', 'dept_name', 'Department', 'TB', 'TX', NULL, 1, 1, '200', 0, 0, 0, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000042', 'b7ee000000000021', 'dept_code', 'dept_code', 'Code', 'TB', 'TX', NULL, 1, 2, '100', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000043', 'b7ee000000000021', 'parent_code', 'parent_code', 'Parent code', 'TB', 'TX', NULL, 1, 3, '100', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000044', 'b7ee000000000022', 'task_name', 'task_name', 'Task', 'TB', 'TX', NULL, 1, 1, '200', 0, 0, 0, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000045', 'b7ee000000000022', 'assignee', 'assignee', 'Assigned to', 'DD', 'TX', 1, 1, 2, '100', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000046', 'b7ee000000000022', 'status', 'status', 'Status', 'TB', 'TX', NULL, 1, 3, '100', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000051', 'b7ee000000000031', 'p_department', 'dept_name', 'Department', 1, 1, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000052', 'b7ee000000000031', 'p_department', 'dept_code', 'Code', 1, 2, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000053', 'b7ee000000000031', 'p_department', 'parent_code', 'Parent code', 1, 3, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000054', 'b7ee000000000032', 'p_task', 'task_name', 'Task', 1, 1, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000055', 'b7ee000000000032', 'p_task', 'assignee', 'Assigned to', 1, 2, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000056', 'b7ee000000000032', 'p_task', 'status', 'Status', 1, 3, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- View modes: the department tree, the task categories
INSERT INTO sy_pgs_mode (af_row_id, pageset_id, mode, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000061', 'b7ee000000000031', 'TV', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000062', 'b7ee000000000032', 'CV', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs_mode_fields (af_row_id, mode_id, field_type, field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000063', 'b7ee000000000061', 'PARENT_NODE', 'parent_code', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000064', 'b7ee000000000061', 'CHILD_NODE', 'dept_code', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000065', 'b7ee000000000062', 'GROUPING', 'status', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Edit override rules: the department Production and the tasks Done cannot be edited
INSERT INTO sy_object_access_override (af_row_id, object, active, action, condition, mode, message, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee0000000000a1', 'p_department', 1, 'edit', 'dept_code = ''PRD''', 'disable', 'Production keeps its own records', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee0000000000a2', 'p_task', 1, 'edit', 'status = ''Done''', 'disable', 'Done tasks are closed', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Menus and rights: afadmin reaches both, clerk the departments (read only)
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000071', 120, NULL, 3, 'Company', NULL, NULL, '1', '1', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000072', 121, 120, 1, 'Departments', 'ps_department', NULL, '1', '1', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000073', 122, 120, 2, 'Tasks', 'ps_task', NULL, '1', '1', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000081', 'e7029dafbe379f85', 120, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000082', 'e7029dafbe379f85', 121, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000083', 'e7029dafbe379f85', 122, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000084', 'c1e5a0b2d3f40e02', 120, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000085', 'c1e5a0b2d3f40e02', 121, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner], owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b7ee000000000091', 'e7029dafbe379f85', 'department', 1, 1, 1, 1, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000092', 'e7029dafbe379f85', 'task', 1, 1, 1, 1, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b7ee000000000093', 'c1e5a0b2d3f40e02', 'department', 1, 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

-- System columns of the customer, category, department and task pages, as the object designer gives
-- a new object's page (the key, audit columns hidden), the owner a user lookup like p_contact's: a
-- form's save fills them (Master.setDefaultValues)
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, is_section, is_seq_control, read_only, is_search, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2600000000000101', 'a5c0000000000031', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 5, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000102', 'a5c0000000000031', 'owner_id', 'owner_id', 'Owner', 'TB', 'TX', 1, 1, 6, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000103', 'a5c0000000000031', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 7, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000104', 'a5c0000000000031', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 8, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000105', 'a5c0000000000031', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 9, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000106', 'a5c0000000000031', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 10, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000107', 'a5c0000000000032', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 2, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000108', 'a5c0000000000032', 'owner_id', 'owner_id', 'Owner', 'TB', 'TX', 1, 1, 3, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000109', 'a5c0000000000032', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 4, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('260000000000010a', 'a5c0000000000032', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 5, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('260000000000010b', 'a5c0000000000032', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 6, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('260000000000010c', 'a5c0000000000032', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 7, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('260000000000010d', 'b7ee000000000021', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 4, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('260000000000010e', 'b7ee000000000021', 'owner_id', 'owner_id', 'Owner', 'TB', 'TX', 1, 1, 5, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('260000000000010f', 'b7ee000000000021', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 6, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000110', 'b7ee000000000021', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 7, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000111', 'b7ee000000000021', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 8, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000112', 'b7ee000000000021', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 9, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000113', 'b7ee000000000022', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 4, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000114', 'b7ee000000000022', 'owner_id', 'owner_id', 'Owner', 'TB', 'TX', 1, 1, 5, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000115', 'b7ee000000000022', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 6, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000116', 'b7ee000000000022', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 7, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000117', 'b7ee000000000022', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 8, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2600000000000118', 'b7ee000000000022', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 9, '', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

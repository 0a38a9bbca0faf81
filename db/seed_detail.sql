-- Multi-record pages, master/detail, related records and notes (DynamicScreen.aspx, viewAllNotes.aspx).
-- The object "project" (ap_project) is the master of "milestone" (ap_milestone, key column
-- project_id) and of the notes object (sy_notes, key column related_af_row_id); its edit page
-- shows both child grids and a related-records query. The milestone page is a multi-record page:
-- its add form takes several lines. Two projects with milestones and notes; menu "Projects".
-- The clerk's role may read and edit projects; one milestone of Harbor Bridge is the clerk's own.

CREATE TABLE ap_project (
    af_row_id nvarchar(16), project_name nvarchar(100), budget int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_milestone (
    af_row_id nvarchar(16), project_id nvarchar(16), milestone_name nvarchar(100), hours int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Objects, attributes, master/detail keys and rights of the administrator and clerk roles
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes) VALUES
    ('de7a000000000001', 'project', 'ap_project', 0, 0, 1),
    ('de7a000000000002', 'milestone', 'ap_milestone', 0, 1, 0),
    ('de7a000000000003', 'notes', 'sy_notes', 0, 1, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary) VALUES
    ('de7a000000000101', 'de7a000000000001', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('de7a000000000102', 'de7a000000000001', 'project_name', 'project_name', 'TX', '100', 2, 0, 1),
    ('de7a000000000103', 'de7a000000000001', 'budget', 'budget', 'NU', NULL, 3, 0, 0),
    ('de7a000000000111', 'de7a000000000002', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('de7a000000000112', 'de7a000000000002', 'project_id', 'project_id', 'TX', '16', 2, 0, 0),
    ('de7a000000000113', 'de7a000000000002', 'milestone_name', 'milestone_name', 'TX', '100', 3, 0, 1),
    ('de7a000000000114', 'de7a000000000002', 'hours', 'hours', 'NU', NULL, 4, 0, 0),
    ('de7a000000000121', 'de7a000000000003', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('de7a000000000122', 'de7a000000000003', 'related_af_row_id', 'related_af_row_id', 'TX', '16', 2, 0, 0),
    ('de7a000000000123', 'de7a000000000003', 'related_object_id', 'related_object_id', 'TX', '100', 3, 0, 0),
    ('de7a000000000124', 'de7a000000000003', 'notes_date', 'notes_date', 'DA', NULL, 4, 0, 0),
    ('de7a000000000125', 'de7a000000000003', 'title', 'title', 'TX', '255', 5, 0, 1),
    ('de7a000000000126', 'de7a000000000003', 'notes', 'notes', 'TX', '', 6, 0, 0);
INSERT INTO sy_obj_mas_detail (af_row_id, object_id, master_obj, attrib_id, attrib_name, display_att) VALUES
    ('de7a000000000201', 'de7a000000000002', 'project', 'project_id', 'Project', 'project_name'),
    ('de7a000000000202', 'de7a000000000003', 'project', 'related_af_row_id', 'Project', 'project_name');
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner]) VALUES
    ('de7a000000000301', 'e7029dafbe379f85', 'project', 1, 1, 1, 1, 1),
    ('de7a000000000302', 'e7029dafbe379f85', 'milestone', 1, 1, 1, 1, 1),
    ('de7a000000000303', 'e7029dafbe379f85', 'notes', 1, 1, 1, 1, 1),
    ('de7a000000000304', 'c1e5a0b2d3f40e02', 'project', 1, 0, 1, 0, 0),
    ('de7a000000000305', 'c1e5a0b2d3f40e02', 'milestone', 1, 1, 1, 0, 0),
    ('de7a000000000306', 'c1e5a0b2d3f40e02', 'notes', 1, 1, 1, 0, 0);

-- Page sets, pages and controls; the notes page set has the id the grid code knows
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES
    ('de7a000000000801', 'ps_project', 'Projects'),
    ('de7a000000000811', 'ps_milestone', 'Milestones'),
    ('c6e7de1b8b5f0835', 'ps_notes', 'Notes');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled) VALUES
    ('de7a000000000802', 'p_project', 'Project', 'ap_project', 'project', 'Projects and their budgets.', 0, 0, '1', 2, 0, 0),
    ('de7a000000000812', 'p_milestone', 'Milestone', 'ap_milestone', 'milestone', 'Milestones of a project, several at a time.', 1, 1, '1', 3, 0, 0),
    ('de7a000000000822', 'p_notes', 'Note', 'sy_notes', 'notes', NULL, 0, 0, '1', 1, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name) VALUES
    ('de7a000000000803', 'de7a000000000801', 'p_project', 1, 'project', 'Project'),
    ('de7a000000000813', 'de7a000000000811', 'p_milestone', 1, 'milestone', 'Milestone'),
    ('de7a000000000823', 'c6e7de1b8b5f0835', 'p_notes', 1, 'notes', 'Note');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, section_name, is_section, is_seq_control, read_only,
    input_mask_format, default_value) VALUES
    ('de7a000000000901', 'de7a000000000802', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000902', 'de7a000000000802', 'project_name', 'project_name', 'Project', 'TB', 'TX', NULL, 1, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000903', 'de7a000000000802', 'budget', 'budget', 'Budget', 'TB', 'NU', NULL, 1, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000904', 'de7a000000000802', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 4, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000905', 'de7a000000000802', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 5, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000906', 'de7a000000000802', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 6, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000907', 'de7a000000000802', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 7, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000911', 'de7a000000000812', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000912', 'de7a000000000812', 'project_id', 'project_id', 'Project', 'TB', 'TX', NULL, 1, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000913', 'de7a000000000812', 'milestone_name', 'milestone_name', 'Milestone', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000914', 'de7a000000000812', 'hours', 'hours', 'Hours', 'TB', 'NU', NULL, 1, 4, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000915', 'de7a000000000812', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 5, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000916', 'de7a000000000812', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 6, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000917', 'de7a000000000812', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 7, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000918', 'de7a000000000812', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 8, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000921', 'de7a000000000822', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000922', 'de7a000000000822', 'related_af_row_id', 'related_af_row_id', 'Record', 'TB', 'TX', NULL, 0, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000923', 'de7a000000000822', 'related_object_id', 'related_object_id', 'Object', 'TB', 'TX', NULL, 0, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000924', 'de7a000000000822', 'notes_date', 'notes_date', 'Date', 'DA', 'DA', NULL, 1, 4, '', NULL, 0, 0, 0, NULL, 'CurrentDate()'),
    ('de7a000000000925', 'de7a000000000822', 'title', 'title', 'Title', 'TB', 'TX', NULL, 1, 5, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000926', 'de7a000000000822', 'notes', 'notes', 'Notes', 'TA', 'TX', NULL, 1, 6, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000927', 'de7a000000000822', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 7, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000928', 'de7a000000000822', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 8, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000929', 'de7a000000000822', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 9, '', NULL, 0, 0, 0, NULL, NULL),
    ('de7a000000000930', 'de7a000000000822', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 10, '', NULL, 0, 0, 0, NULL, NULL);

-- List columns of the page sets (list page and child grids)
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('de7a000000001001', 'de7a000000000801', 'p_project', 'project_name', 'Project', 1, 1, 0),
    ('de7a000000001002', 'de7a000000000801', 'p_project', 'budget', 'Budget', 1, 2, 0),
    ('de7a000000001011', 'de7a000000000811', 'p_milestone', 'milestone_name', 'Milestone', 1, 1, 0),
    ('de7a000000001012', 'de7a000000000811', 'p_milestone', 'hours', 'Hours', 1, 2, 0),
    ('de7a000000001021', 'c6e7de1b8b5f0835', 'p_notes', 'title', 'Title', 1, 1, 0),
    ('de7a000000001022', 'c6e7de1b8b5f0835', 'p_notes', 'notes_date', 'Date', 1, 2, 0);

-- Related records of the project page: its long milestones, by the record's af_row_id ($af_row_id$)
INSERT INTO sy_report_sql (af_row_id, report_base_id, report_base_sql, report_base_param) VALUES
    ('de7a000000001101', 'project_long_milestones',
     'select milestone_name as [Long milestone], hours as [Hours], ''{@current_userid}'' as [Listed for] from ap_milestone where project_id = ''$af_row_id$'' and hours >= 40 order by milestone_name', NULL);
INSERT INTO sy_pg_rel_info (af_row_id, page_id, active, seq, type, title, value) VALUES
    ('de7a000000001102', 'de7a000000000802', 1, 1, 'query', 'Milestones of 40 hours or more', 'de7a000000001101');

-- Two projects with milestones and notes
INSERT INTO ap_project (af_row_id, project_name, budget) VALUES
    ('de7a00000000a001', 'Harbor Bridge', 250000),
    ('de7a00000000a002', 'City Library', 90000);
INSERT INTO ap_milestone (af_row_id, project_id, milestone_name, hours, owner_id) VALUES
    ('de7a00000000b001', 'de7a00000000a001', 'Survey', 12, 'e51e0327224a2eb9'),
    ('de7a00000000b002', 'de7a00000000a001', 'Foundations', 60, 'e51e0327224a2eb9'),
    ('de7a00000000b003', 'de7a00000000a001', 'Deck', 80, 'e51e0327224a2eb9'),
    ('de7a00000000b004', 'de7a00000000a002', 'Design', 30, 'e51e0327224a2eb9'),
    ('de7a00000000b005', 'de7a00000000a002', 'Fit-out', 45, 'e51e0327224a2eb9'),
    ('de7a00000000b006', 'de7a00000000a001', 'Lighting', 20, 'c1e5a0b2d3f40e01');
INSERT INTO sy_notes (af_row_id, related_af_row_id, related_object_id, notes_date, title, notes) VALUES
    ('de7a00000000c001', 'de7a00000000a001', 'de7a000000000003', '2024-03-01 00:00:00', 'Kick-off', 'Crew of six starts on the north bank.'),
    ('de7a00000000c002', 'de7a00000000a001', 'de7a000000000003', '2024-03-12 00:00:00', 'Permit', 'Harbor office approved the night shifts.'),
    ('de7a00000000c003', 'de7a00000000a002', 'de7a000000000003', '2024-04-02 00:00:00', 'Shelving', 'Oak shelving ordered.');

-- Menu "Projects" with its page sets, for the administrator role (the clerk's role: projects)
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active) VALUES
    ('de7a000000001201', 140, NULL, 4, 'Projects', NULL, NULL, '1', '1', 1),
    ('de7a000000001202', 141, 140, 1, 'Projects', 'ps_project', NULL, '1', '1', 1),
    ('de7a000000001203', 142, 140, 2, 'Milestones', 'ps_milestone', NULL, '1', '1', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES
    ('de7a000000001211', 'e7029dafbe379f85', 140, 1),
    ('de7a000000001212', 'e7029dafbe379f85', 141, 1),
    ('de7a000000001213', 'e7029dafbe379f85', 142, 1),
    ('de7a000000001214', 'c1e5a0b2d3f40e02', 140, 1),
    ('de7a000000001215', 'c1e5a0b2d3f40e02', 141, 1);

-- Audit columns of the rows above
UPDATE sy_obj SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE af_row_id LIKE 'de7a%';
UPDATE ap_project SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-02-01 00:00:00', modified_at = '2024-02-01 00:00:00';
UPDATE ap_milestone SET created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-02-01 00:00:00', modified_at = '2024-02-01 00:00:00';
UPDATE sy_notes SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-03-01 00:00:00', modified_at = '2024-03-01 00:00:00' WHERE af_row_id LIKE 'de7a%';
GO

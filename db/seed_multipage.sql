-- A page set of two pages: "Risks and milestones" pairs the risks of a project (object "risk", table
-- ap_risk) with its milestones (page p_milestone of db/seed_detail.sql); both are details of the
-- object "project" by their key column project_id. It is the project edit page's child grid of
-- risks (DynamicScreen.aspx?pgs_id=ps_project&PK=<project>), each page's rows filtered by the
-- project's key. It has no menu: a list of its own would join the pages by no key
-- (GenerateGrid.GetJoins joins them by the master key only) and pair every risk with every milestone.

CREATE TABLE ap_risk (
    af_row_id nvarchar(16), project_id nvarchar(16), risk_name nvarchar(100), impact int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Object "risk", its attributes, its master key and the administrator role's rights
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes) VALUES
    ('7e11000000000001', 'risk', 'ap_risk', 0, 1, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary) VALUES
    ('7e11000000000101', '7e11000000000001', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('7e11000000000102', '7e11000000000001', 'project_id', 'project_id', 'TX', '16', 2, 0, 0),
    ('7e11000000000103', '7e11000000000001', 'risk_name', 'risk_name', 'TX', '100', 3, 0, 1),
    ('7e11000000000104', '7e11000000000001', 'impact', 'impact', 'NU', NULL, 4, 0, 0);
INSERT INTO sy_obj_mas_detail (af_row_id, object_id, master_obj, attrib_id, attrib_name, display_att) VALUES
    ('7e11000000000201', '7e11000000000001', 'project', 'project_id', 'Project', 'project_name');
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner]) VALUES
    ('7e11000000000301', 'e7029dafbe379f85', 'risk', 1, 1, 1, 1, 1);

-- Page set: the risk page, then the milestone page
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES ('7e11000000000801', 'ps_project_risk', 'Risks and milestones');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled) VALUES
    ('7e11000000000802', 'p_risk', 'Risk', 'ap_risk', 'risk', NULL, 0, 0, '1', 2, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name) VALUES
    ('7e11000000000803', '7e11000000000801', 'p_risk', 1, 'risk', 'Risk'),
    ('7e11000000000813', '7e11000000000801', 'p_milestone', 2, 'milestone', 'Milestone');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, section_name, is_section, is_seq_control, read_only,
    input_mask_format, default_value) VALUES
    ('7e11000000000901', '7e11000000000802', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('7e11000000000902', '7e11000000000802', 'project_id', 'project_id', 'Project', 'TB', 'TX', NULL, 1, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('7e11000000000903', '7e11000000000802', 'risk_name', 'risk_name', 'Risk', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('7e11000000000904', '7e11000000000802', 'impact', 'impact', 'Impact', 'TB', 'NU', NULL, 1, 4, '', NULL, 0, 0, 0, NULL, NULL),
    ('7e11000000000905', '7e11000000000802', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 5, '', NULL, 0, 0, 0, NULL, NULL);

-- List columns: the risk and the milestone
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('7e11000000001001', '7e11000000000801', 'p_risk', 'risk_name', 'Risk', 1, 1, 0),
    ('7e11000000001002', '7e11000000000801', 'p_milestone', 'milestone_name', 'Milestone', 1, 2, 0);

-- A risk of each project
INSERT INTO ap_risk (af_row_id, project_id, risk_name, impact) VALUES
    ('7e1100000000a001', 'de7a00000000a001', 'Storm season', 3),
    ('7e1100000000a002', 'de7a00000000a002', 'Late shelving', 1);

-- Audit columns of the rows above
UPDATE sy_obj SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE af_row_id LIKE '7e11%';
UPDATE ap_risk SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-02-01 00:00:00', modified_at = '2024-02-01 00:00:00';
GO

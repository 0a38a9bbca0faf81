-- Relations (sy_relation): an update and a delete of a record carried over to a related table.
-- Teams (ap_team, page p_team, page set ps_team, menu "Teams") and team members (ap_team_member,
-- page p_team_member, page set ps_team_member, menu "Team members") that name their team by its
-- team_name. The relation: renaming a team renames it in its members' rows, deleting a team deletes
-- its members. Two teams with two members each; menus under "Company", for the administrator role.

CREATE TABLE ap_team (
    af_row_id nvarchar(16), team_name nvarchar(100),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_team_member (
    af_row_id nvarchar(16), member_name nvarchar(100), team_name nvarchar(100),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Objects, attributes and rights
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes) VALUES
    ('2400000000000001', 'team', 'ap_team', 0, 0, 0),
    ('2400000000000002', 'team_member', 'ap_team_member', 0, 0, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary) VALUES
    ('2400000000000101', '2400000000000001', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('2400000000000102', '2400000000000001', 'team_name', 'team_name', 'TX', '100', 2, 0, 1),
    ('2400000000000111', '2400000000000002', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('2400000000000112', '2400000000000002', 'member_name', 'member_name', 'TX', '100', 2, 0, 1),
    ('2400000000000113', '2400000000000002', 'team_name', 'team_name', 'TX', '100', 3, 0, 0);
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner]) VALUES
    ('2400000000000201', 'e7029dafbe379f85', 'team', 1, 1, 1, 1, 1),
    ('2400000000000202', 'e7029dafbe379f85', 'team_member', 1, 1, 1, 1, 1);

-- Page sets, pages, controls and list columns
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES
    ('2400000000000301', 'ps_team', 'Teams'),
    ('2400000000000311', 'ps_team_member', 'Team members');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled) VALUES
    ('2400000000000302', 'p_team', 'Team', 'ap_team', 'team', 'Teams; their members name them.', 0, 0, '1', 1, 0, 0),
    ('2400000000000312', 'p_team_member', 'Team member', 'ap_team_member', 'team_member', 'Members of the teams.', 0, 0, '1', 2, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name) VALUES
    ('2400000000000303', '2400000000000301', 'p_team', 1, 'team', 'Team'),
    ('2400000000000313', '2400000000000311', 'p_team_member', 1, 'team_member', 'Team member');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, section_name, is_section, is_seq_control, read_only) VALUES
    ('2400000000000401', '2400000000000302', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0),
    ('2400000000000402', '2400000000000302', 'team_name', 'team_name', 'Team', 'TB', 'TX', NULL, 1, 2, '', NULL, 0, 0, 0),
    ('2400000000000403', '2400000000000302', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 3, '', NULL, 0, 0, 0),
    ('2400000000000404', '2400000000000302', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 4, '', NULL, 0, 0, 0),
    ('2400000000000405', '2400000000000302', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 5, '', NULL, 0, 0, 0),
    ('2400000000000406', '2400000000000302', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 6, '', NULL, 0, 0, 0),
    ('2400000000000411', '2400000000000312', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0),
    ('2400000000000412', '2400000000000312', 'member_name', 'member_name', 'Member', 'TB', 'TX', NULL, 1, 2, '', NULL, 0, 0, 0),
    ('2400000000000413', '2400000000000312', 'team_name', 'team_name', 'Team', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0),
    ('2400000000000414', '2400000000000312', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 4, '', NULL, 0, 0, 0),
    ('2400000000000415', '2400000000000312', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 5, '', NULL, 0, 0, 0),
    ('2400000000000416', '2400000000000312', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 6, '', NULL, 0, 0, 0),
    ('2400000000000417', '2400000000000312', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 7, '', NULL, 0, 0, 0);
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('2400000000000501', '2400000000000301', 'p_team', 'team_name', 'Team', 1, 1, 0),
    ('2400000000000511', '2400000000000311', 'p_team_member', 'member_name', 'Member', 1, 1, 0),
    ('2400000000000512', '2400000000000311', 'p_team_member', 'team_name', 'Team', 1, 2, 0);

-- The relation: p_team's team_name is kept in p_team_member's team_name on update and delete
INSERT INTO sy_relation (af_row_id, is_active, operations, source_table, source_field, relation_table, relation_field, condition)
VALUES ('2400000000000601', 1, 'update,delete', 'p_team', 'team_name', 'p_team_member', 'team_name', NULL);

-- Two teams with two members each
INSERT INTO ap_team (af_row_id, team_name) VALUES
    ('240000000000a001', 'Night Shift'),
    ('240000000000a002', 'Day Shift');
INSERT INTO ap_team_member (af_row_id, member_name, team_name) VALUES
    ('240000000000b001', 'Nora', 'Night Shift'),
    ('240000000000b002', 'Owen', 'Night Shift'),
    ('240000000000b003', 'Dana', 'Day Shift'),
    ('240000000000b004', 'Eli', 'Day Shift');

-- Menus "Teams" and "Team members" under Company, for the administrator role
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active) VALUES
    ('2400000000000701', 240, 120, 3, 'Teams', 'ps_team', NULL, '1', '1', 1),
    ('2400000000000702', 241, 120, 4, 'Team members', 'ps_team_member', NULL, '1', '1', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES
    ('2400000000000711', 'e7029dafbe379f85', 240, 1),
    ('2400000000000712', 'e7029dafbe379f85', 241, 1);

-- Audit columns of the rows above
UPDATE ap_team SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-05-01 00:00:00', modified_at = '2024-05-01 00:00:00';
UPDATE ap_team_member SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-05-01 00:00:00', modified_at = '2024-05-01 00:00:00';
GO

-- Page events (sy_pg_evnt) on a form of their own: the object "visit" (table ap_visit), page p_visit,
-- page set ps_visit, menu "Visits" under Sales. On load the visitor's name is the signed-in user's
-- first name (av, a sy_var query); before an insert a script function refuses the third visit of a
-- user (v) and another gives the reference "VIS-<user>-<n>" (a); after insert and after delete the
-- method VisitPlugin.VisitEvents.OnVisit of CustomFunctions\VisitEvents.dll runs (ad), the example plug-in
-- examples/VisitEvents built with the site.

CREATE TABLE ap_visit (
    af_row_id nvarchar(16), visit_name nvarchar(50), visited_by nvarchar(50), reference nvarchar(50),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Object, attributes and rights
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes)
VALUES ('e4e0000000000001', 'visit', 'ap_visit', 0, 0, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary) VALUES
    ('e4e0000000000101', 'e4e0000000000001', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('e4e0000000000102', 'e4e0000000000001', 'visit_name', 'visit_name', 'TX', '50', 2, 0, 1),
    ('e4e0000000000103', 'e4e0000000000001', 'visited_by', 'visited_by', 'TX', '50', 3, 0, 0),
    ('e4e0000000000104', 'e4e0000000000001', 'reference', 'reference', 'TX', '50', 4, 0, 0),
    ('e4e0000000000105', 'e4e0000000000001', 'owner_id', 'owner_id', 'TX', '16', 5, 0, 0),
    ('e4e0000000000106', 'e4e0000000000001', 'created_by', 'created_by', 'TX', '16', 6, 0, 0),
    ('e4e0000000000107', 'e4e0000000000001', 'created_at', 'created_at', 'DT', NULL, 7, 0, 0),
    ('e4e0000000000108', 'e4e0000000000001', 'modified_by', 'modified_by', 'TX', '16', 8, 0, 0),
    ('e4e0000000000109', 'e4e0000000000001', 'modified_at', 'modified_at', 'DT', NULL, 9, 0, 0);
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner])
VALUES ('e4e0000000000201', 'e7029dafbe379f85', 'visit', 1, 1, 1, 1, 1);

-- Page set, page, controls and list columns
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES ('e4e0000000000301', 'ps_visit', 'Visits');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled)
VALUES ('e4e0000000000302', 'p_visit', 'Visit', 'ap_visit', 'visit', 'Visits to our customers.', 0, 0, '1', 1, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name)
VALUES ('e4e0000000000303', 'e4e0000000000301', 'p_visit', 1, 'visit', 'Visit');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, section_name, is_section, is_seq_control, read_only) VALUES
    ('e4e0000000000401', 'e4e0000000000302', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0),
    ('e4e0000000000402', 'e4e0000000000302', 'visit_name', 'visit_name', 'Visit', 'TB', 'TX', NULL, 1, 2, '', NULL, 0, 0, 0),
    ('e4e0000000000403', 'e4e0000000000302', 'visited_by', 'visited_by', 'Visited by', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0),
    ('e4e0000000000404', 'e4e0000000000302', 'reference', 'reference', 'Reference', 'TB', 'TX', NULL, 1, 4, '', NULL, 0, 0, 0),
    ('e4e0000000000405', 'e4e0000000000302', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 5, '', NULL, 0, 0, 0),
    ('e4e0000000000406', 'e4e0000000000302', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 6, '', NULL, 0, 0, 0),
    ('e4e0000000000407', 'e4e0000000000302', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 7, '', NULL, 0, 0, 0),
    ('e4e0000000000408', 'e4e0000000000302', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 8, '', NULL, 0, 0, 0);
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('e4e0000000000501', 'e4e0000000000301', 'p_visit', 'visit_name', 'Visit', 1, 1, 0),
    ('e4e0000000000502', 'e4e0000000000301', 'p_visit', 'visited_by', 'Visited by', 1, 2, 0),
    ('e4e0000000000503', 'e4e0000000000301', 'p_visit', 'reference', 'Reference', 1, 3, 0);

-- System variables: the user's first name and the user's number of visits
INSERT INTO sy_var (af_row_id, sy_var_name, sy_var_type, sy_var_value, sy_var_defaultvalue) VALUES
    ('e4e0000000000601', 'ev_user_first_name', 'DQ', 'select first_name from sy_usr where af_row_id = ''{@current_userafrowid}''', NULL),
    ('e4e0000000000602', 'ev_my_visits', 'DQ', 'select count(*) from ap_visit where created_by = ''{@current_userafrowid}''', NULL);

-- Script functions and their registrations with parameter values
INSERT INTO my_function (af_row_id, fn_name, fn_code, fn_type) VALUES
    ('e4e0000000000701', 'ev_visit_quota', 'Function ev_visit_quota(visits, quota)
    ev_visit_quota = visits < quota
End Function', 'function'),
    ('e4e0000000000702', 'ev_reference', 'Function ev_reference(prefix, user, visits)
    ev_reference = prefix & "-" & user & "-" & (visits + 1)
End Function', 'function');
INSERT INTO my_function_register (af_row_id, id, fr_name, fr_selected_fnExp) VALUES
    ('e4e0000000000711', 'ev_quota', 'Two visits a user', 'ev_visit_quota'),
    ('e4e0000000000712', 'ev_reference', 'Visit reference', 'ev_reference');
INSERT INTO my_fn_register_child (af_row_id, id, param_name, param_value) VALUES
    ('e4e0000000000721', 'e4e0000000000711', 'visits', '{!ev_my_visits}'),
    ('e4e0000000000722', 'e4e0000000000711', 'quota', '2'),
    ('e4e0000000000723', 'e4e0000000000712', 'prefix', 'VIS'),
    ('e4e0000000000724', 'e4e0000000000712', 'user', '{@current_userid}'),
    ('e4e0000000000725', 'e4e0000000000712', 'visits', '{!ev_my_visits}');

-- The plug-in method and the events of the page
INSERT INTO sy_page_events_advanced (af_row_id, dll_name, namespace, class, function_name)
VALUES ('e4e0000000000801', 'VisitEvents', 'VisitPlugin', 'VisitEvents', 'OnVisit');
INSERT INTO sy_pg_evnt (af_row_id, page_id, page_event, event_sequence, event_type, event_function, event_ass_cont) VALUES
    ('e4e0000000000901', 'e4e0000000000302', 'PL', 1, 'av', '{!ev_user_first_name}', '[visit].[visited_by]'),
    ('e4e0000000000902', 'e4e0000000000302', 'PS', 1, 'v', 'ev_quota', ''),
    ('e4e0000000000903', 'e4e0000000000302', 'PS', 2, 'a', 'ev_reference', '[visit].[reference]'),
    ('e4e0000000000904', 'e4e0000000000302', 'PAS', 1, 'ad', 'e4e0000000000801', ''),
    ('e4e0000000000905', 'e4e0000000000302', 'PAD', 1, 'ad', 'e4e0000000000801', '');

-- Menu "Visits" under Sales, for the administrator role
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active)
VALUES ('e4e0000000001001', 160, 100, 6, 'Visits', 'ps_visit', NULL, '1', '1', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES ('e4e0000000001002', 'e7029dafbe379f85', 160, 1);
GO

-- Schema of the model/master catalog (ngmodel): the company register tables and every sy_* table
-- that src/ reads or writes. Plain T-SQL; batches are split on GO lines.

CREATE TABLE ngcompany (
    af_row_id nvarchar(16), company_id nvarchar(100),
    logo_content varbinary(max), logo_file_name nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ngcompanyserver (
    af_row_id nvarchar(16), company_id nvarchar(100), server nvarchar(255), dbname nvarchar(128),
    dbuser nvarchar(128), dbpassword nvarchar(255), company_version nvarchar(20),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ngcompanyuser (
    af_row_id nvarchar(16), company_id nvarchar(100), user_id nvarchar(100), password nvarchar(255),
    hint_question nvarchar(255), hint_answer nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE email_server_settings (
    af_row_id nvarchar(16), active bit, sequence int, name nvarchar(255), port int,
    username nvarchar(255), password nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE upgrade_scripts (
    af_row_id nvarchar(16), version nvarchar(20), ddl_script nvarchar(max), dml_script nvarchar(max),
    additional_script nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE AD_Manager (
    af_row_id nvarchar(16), company_id nvarchar(100), show_ads bit, sequence int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);

-- Pages and page sets
CREATE TABLE sy_pgs (
    af_row_id nvarchar(16), pageset_id nvarchar(100), pageset_name nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pgs_mem (
    af_row_id nvarchar(16), pageset_id nvarchar(16), page_id nvarchar(100), page_seq int,
    object_id nvarchar(100), page_name nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pg (
    af_row_id nvarchar(16), page_id nvarchar(100), page_name nvarchar(255), page_table_name nvarchar(128),
    object_id nvarchar(100), page_icon nvarchar(255), page_desc nvarchar(max), multiple_recs_page bit,
    first_row_caption_only bit, page_view nvarchar(10), control_per_row int, is_next_step_enabled bit,
    is_rel_info_enabled bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pg_ctr (
    af_row_id nvarchar(16), page_id nvarchar(16), control_id nvarchar(128), control_attrib_id nvarchar(128),
    control_name nvarchar(255), control_html nvarchar(20), control_attrib_type nvarchar(20), control_bind_id int,
    control_visible bit, control_seq int, control_width nvarchar(20), section_name nvarchar(255), is_section bit,
    is_seq_control bit, read_only bit, input_mask_format nvarchar(16), default_value nvarchar(max), is_search bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pg_key (
    af_row_id nvarchar(16), page_id nvarchar(16), page_key_seq int, page_key nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pg_ctr_evnt (
    af_row_id nvarchar(16), page_id nvarchar(16), source_control nvarchar(128), target_control nvarchar(128),
    expression nvarchar(max), event_type nvarchar(50), target_trigger_values nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pg_evnt (
    af_row_id nvarchar(16), page_id nvarchar(16), page_event nvarchar(10), event_sequence int, event_type nvarchar(10),
    event_function nvarchar(100), event_ass_cont nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_page_events_advanced (
    af_row_id nvarchar(16), dll_name nvarchar(255), namespace nvarchar(255), class nvarchar(255), function_name nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pgs_srh (
    af_row_id nvarchar(16), pageset_id nvarchar(16), page_id nvarchar(100), search_attrib_id nvarchar(128),
    search_attrib_name nvarchar(255), list_flag bit, search_seq int, quick_search bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pgs_mode (
    af_row_id nvarchar(16), pageset_id nvarchar(16), mode nvarchar(10),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pgs_mode_fields (
    af_row_id nvarchar(16), mode_id nvarchar(16), field_type nvarchar(50), field nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_actions (
    af_row_id nvarchar(16), page_id nvarchar(16), active bit, seq int, name nvarchar(255), description nvarchar(max),
    target_url nvarchar(1000),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pg_rel_info (
    af_row_id nvarchar(16), page_id nvarchar(16), active bit, seq int, type nvarchar(50), title nvarchar(255),
    value nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_pg_steps (
    af_row_id nvarchar(16), page_id nvarchar(16), active bit, seq int, type nvarchar(50), caption nvarchar(255),
    name nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_trans_doc_totals (
    af_row_id nvarchar(16), page_id nvarchar(16), attrib_id nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_transaction_document (
    af_row_id nvarchar(16), master_object nvarchar(16), child_object nvarchar(16), sort_by nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_object_access_override (
    af_row_id nvarchar(16), object nvarchar(100), active bit, action nvarchar(20), condition nvarchar(max),
    mode nvarchar(20), message nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_format_masks (
    af_row_id nvarchar(16), type nvarchar(50), mask_string nvarchar(255), prompt_character nvarchar(10),
    accept_negative nvarchar(20), auto_complete bit, message_validator_tip bit, clear_mask_blur bit,
    tooltip_message nvarchar(255), is_valid_empty bit, maximum_value nvarchar(50), maximum_value_message nvarchar(255),
    maximum_value_blurred_message nvarchar(255), minimum_value nvarchar(50), minimum_value_message nvarchar(255),
    minimum_value_blurred_message nvarchar(255), empty_value_message nvarchar(255),
    empty_value_blurred_message nvarchar(255), invalid_value_message nvarchar(255),
    invalid_value_blurred_message nvarchar(255), validation_expression nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_notes (
    af_row_id nvarchar(16), related_af_row_id nvarchar(16), related_object_id nvarchar(100), notes_date datetime,
    title nvarchar(255), notes nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);

-- Objects and binds
CREATE TABLE sy_obj (
    af_row_id nvarchar(16), object_id nvarchar(100), object_table nvarchar(128), is_composite bit, is_child bit,
    object_help_id nvarchar(255), associate_notes bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_obj_att (
    af_row_id nvarchar(16), object_id nvarchar(16), attrib_id nvarchar(128), attrib_name nvarchar(255),
    attrib_data_type nvarchar(10), attrib_size nvarchar(10), attrib_seq int, is_key bit, is_primary bit,
    object_tooltip nvarchar(255), attrib_description nvarchar(max), linked_object_id nvarchar(100),
    linked_attrib_id nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_obj_mas_detail (
    af_row_id nvarchar(16), object_id nvarchar(16), master_obj nvarchar(100), attrib_id nvarchar(128),
    attrib_name nvarchar(255), display_att nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_bnd (
    af_row_id nvarchar(16), bind_id int, bind_text nvarchar(1000), bind_value nvarchar(255), bind_table nvarchar(255),
    bind_parameter nvarchar(max), additional_fields nvarchar(1000), include_empty_value bit, is_security_applied bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_relation (
    af_row_id nvarchar(16), is_active bit, operations nvarchar(100), source_table nvarchar(128),
    source_field nvarchar(128), relation_table nvarchar(128), relation_field nvarchar(128), condition nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);

-- Users, roles, rights, menus
CREATE TABLE sy_usr (
    af_row_id nvarchar(16), user_id nvarchar(100), password nvarchar(255), first_name nvarchar(100),
    last_name nvarchar(100), theme nvarchar(100), active bit, title nvarchar(100),
    reporting_to nvarchar(16), custodian_filter nvarchar(20), home_page_menu nvarchar(16),
    default_dashboard nvarchar(16), time_zone nvarchar(50), currency_id nvarchar(10),
    hint_question nvarchar(255), hint_answer nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_usr_rol (
    af_row_id nvarchar(16), user_id nvarchar(100), role_id nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_rol (
    af_row_id nvarchar(16), role_id nvarchar(100), default_dashboard nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_rol_acc (
    af_row_id nvarchar(16), role_id nvarchar(16), menu_id int, is_accessible bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_rol_acc_dat (
    af_row_id nvarchar(16), role_id nvarchar(16), data_id nvarchar(255), type_of_data nvarchar(100),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_obj_acc (
    af_row_id nvarchar(16), role_id nvarchar(16), object_id nvarchar(100), [read] bit, [create] bit, [edit] bit,
    [delete] bit, [change_owner] bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_mnu (
    af_row_id nvarchar(16), menu_id int, parent_menu_id int, menu_seq int, menu_name nvarchar(255),
    pageset_id nvarchar(100), pageset_url nvarchar(1000), pageset_url_type nvarchar(10), menu_click nvarchar(10),
    is_active bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_las_acc_mnu (
    af_row_id nvarchar(16), menu_id int, user_id nvarchar(100), last_accessed_date datetime,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_quick_links (
    af_row_id nvarchar(16), link_name nvarchar(255), link nvarchar(1000), is_new_window bit, parent_link nvarchar(16),
    link_sequence int, logo nvarchar(255), tooltip nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_quick_link_access (
    af_row_id nvarchar(16), quick_link nvarchar(16), is_accessible bit, role_id nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_timezone (
    af_row_id nvarchar(16), timezone_id nvarchar(50), utc_offset nvarchar(10),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_currency (
    af_row_id nvarchar(16), c_code nvarchar(10), c_rate float, c_iscorporate bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_acr (
    af_row_id nvarchar(16), acr_id int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_acr_mem (
    af_row_id nvarchar(16), acr_id nvarchar(16), mem_id nvarchar(255), mem_name nvarchar(255),
    mem_value1 nvarchar(255), mem_value2 nvarchar(255), mem_value3 nvarchar(255), mem_seq int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_var (
    af_row_id nvarchar(16), sy_var_name nvarchar(255), sy_var_type nvarchar(10), sy_var_value nvarchar(max),
    sy_var_defaultvalue nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_email_server_settings (
    af_row_id nvarchar(16), active bit, sequence int, name nvarchar(255), port int,
    username nvarchar(255), password nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);

-- Reports and dashboards
CREATE TABLE sy_report (
    af_row_id nvarchar(16), rpt_id nvarchar(100), rpt_name nvarchar(255), rpt_desc nvarchar(max),
    rpt_base_object nvarchar(20), source_filter_grouping nvarchar(255), object_id nvarchar(100),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_report_att (
    af_row_id nvarchar(16), rpt_id nvarchar(16), attrib_sequence int, object_id nvarchar(100),
    attrib_id nvarchar(128), attrib_name nvarchar(255), caption nvarchar(255), is_bold bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_report_sql (
    af_row_id nvarchar(16), report_base_id nvarchar(100), report_base_sql nvarchar(max), report_base_param nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_report_obj (
    af_row_id nvarchar(16), rpt_id nvarchar(16), object_id nvarchar(100),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_report_acc (
    af_row_id nvarchar(16), report_id nvarchar(16), role_id nvarchar(16), is_accessible bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_report_source_filter (
    af_row_id nvarchar(16), rpt_id nvarchar(16), sequence int, field nvarchar(16), condition nvarchar(50),
    field_value nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_widgets (
    af_row_id nvarchar(16), name nvarchar(255), header nvarchar(255), description nvarchar(max),
    source_type nvarchar(20), source nvarchar(16), chart_type nvarchar(50), active bit, ignore_owner_security bit,
    show_legend bit, legend_position nvarchar(50),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_widget_ordinates (
    af_row_id nvarchar(16), widget nvarchar(16), axis_type nvarchar(10), axis_column nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);

-- Workflow, audit, limits, custom functions
CREATE TABLE sy_workflow_rules (
    af_row_id nvarchar(16), rule_id nvarchar(100), ruleset nvarchar(16), source_title nvarchar(100),
    target_title nvarchar(100), sequence int, target nvarchar(50),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_workflow_ruleset (
    af_row_id nvarchar(16), event nvarchar(20), object_id nvarchar(16), based_on nvarchar(100),
    apply_for_childs bit, skip_title nvarchar(20),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_workflow_triggers (
    af_row_id nvarchar(16), ruleset_id nvarchar(16), sequence int, field nvarchar(128), operator nvarchar(50),
    value nvarchar(255), and_or nvarchar(10),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_workflow_history (
    af_row_id nvarchar(16), ruleset_id nvarchar(16), rule_id nvarchar(16), object_id nvarchar(100),
    pageset_id nvarchar(100), menu_id nvarchar(16), key_value nvarchar(255), status nvarchar(50),
    source_title nvarchar(100), target_title nvarchar(100), comments nvarchar(max), is_active bit,
    workflow_history_ref nvarchar(16), object_record_created_at nvarchar(50), object_record_created_by nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_workitem_user (
    af_row_id nvarchar(16), ruleset_id nvarchar(16), rule_id nvarchar(16), object_id nvarchar(100),
    pageset_id nvarchar(100), menu_id nvarchar(16), key_value nvarchar(255), status nvarchar(50),
    source_title nvarchar(100), target_title nvarchar(100), comments nvarchar(max), for_user nvarchar(16),
    is_active bit, object_record_created_at nvarchar(50), object_record_created_by nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_work_item (
    af_row_id nvarchar(16), rule_id nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_field_updates (
    af_row_id nvarchar(16), rule_id nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_org_structure (
    af_row_id nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_audit_settings (
    af_row_id nvarchar(16), object_id nvarchar(100), [INSERT] bit, [UPDATE] bit, [DELETE] bit, log_all_values bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_audit_actions (
    af_row_id nvarchar(16), log_seq int, object_id nvarchar(100), action_by nvarchar(16), action nvarchar(20),
    action_result nvarchar(10), log_date datetime,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_audit_log_key (
    af_row_id nvarchar(16), key_seq int, attrib_id nvarchar(128), old_value nvarchar(max), key_value nvarchar(max),
    log_seq nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_audit_log_value (
    af_row_id nvarchar(16), attrib_seq int, attrib_id nvarchar(128), old_value nvarchar(max), new_value nvarchar(max),
    log_seq nvarchar(16),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_userlog (
    af_row_id nvarchar(16), session_id nvarchar(100), company_id nvarchar(100), [user] nvarchar(255),
    log_in datetime, log_out datetime, client_addr nvarchar(255), os nvarchar(100), application nvarchar(100),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_limitations (
    af_row_id nvarchar(16), object_id nvarchar(16), user_id nvarchar(16), role_id nvarchar(16), type nvarchar(10),
    number_to_restrict int, override_message nvarchar(max), condition nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE my_function_register (
    af_row_id nvarchar(16), id nvarchar(100), fr_name nvarchar(255), fr_selected_fnExp nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE my_fn_register_child (
    af_row_id nvarchar(16), id nvarchar(16), param_name nvarchar(255), param_value nvarchar(max),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE my_function (
    af_row_id nvarchar(16), fn_name nvarchar(255), fn_code nvarchar(max), fn_type nvarchar(50),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Menus a user may open: user_id is the login name (sy_usr.user_id).
CREATE VIEW syv_user_menu AS
SELECT u.user_id AS user_id, a.menu_id AS menu_id
FROM sy_usr u
INNER JOIN sy_usr_rol r ON r.user_id = u.af_row_id
INNER JOIN sy_rol_acc a ON a.role_id = r.role_id
WHERE a.is_accessible = 1;
GO

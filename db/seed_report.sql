-- Report job (report.aspx, reached from the report list ps_report): the tables of the report
-- definition that only the report page reads (MyRDLC's p_report_header_footer and p_report_grouping*),
-- the orders the reports show, the report list page set, and two reports:
-- "Orders by region" (object report on the order object, grouped by region with the amount
-- subtotalled per region and in a grand total; its customer column is bound to the customer names,
-- created_by/created_at/order_date are formatted for the signed-in user), and "Orders of a region"
-- (SQL report with the parameter $region$). Both roles may open the object report; the SQL report is
-- the administrator role's only (sy_report_acc), so clerk neither lists nor opens it.

CREATE TABLE report_header_footer (
    af_row_id nvarchar(16), rpt_id nvarchar(16), rpt_title nvarchar(255), rpt_logo bit, rpt_page_no bit, rpt_Date bit,
    rpt_foot_text nvarchar(255),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE report_grouping (
    af_row_id nvarchar(16), rpt_id nvarchar(16), grouping_field nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE report_grouping_header (
    af_row_id nvarchar(16), rpt_group_id nvarchar(16), header_field nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE report_grouping_subtotal (
    af_row_id nvarchar(16), rpt_group_id nvarchar(16), subtotal_field nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE report_grouping_grand_total (
    af_row_id nvarchar(16), rpt_id nvarchar(16), grand_total_field nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_order (
    af_row_id nvarchar(16), order_no nvarchar(20), customer nvarchar(16), region nvarchar(50), order_date datetime,
    order_amount decimal(18,2),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);

INSERT INTO ap_order (af_row_id, order_no, customer, region, order_date, order_amount, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e0000000000e1', 'SO-1001', 'a5c0c05700000001', 'North', '2024-03-05 00:00:00', 1200.50, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-03-05 14:30:00', 'e51e0327224a2eb9', '2024-03-05 14:30:00'),
    ('b13e0000000000e2', 'SO-1002', 'a5c0c05700000002', 'South', '2024-03-06 00:00:00', 800.00, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-03-06 09:15:00', 'c1e5a0b2d3f40e01', '2024-03-06 09:15:00'),
    ('b13e0000000000e3', 'SO-1003', 'a5c0c05700000003', 'North', '2024-03-07 00:00:00', 300.25, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-03-07 16:45:00', 'c1e5a0b2d3f40e01', '2024-03-07 16:45:00'),
    ('b13e0000000000e4', 'SO-1004', 'a5c0c05700000005', 'South', '2024-03-08 00:00:00', 450.00, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-03-08 11:00:00', 'e51e0327224a2eb9', '2024-03-08 11:00:00');

-- The order object, its attributes, its page with the customer column bound to the customer names
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000001', 'order', 'ap_order', 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000002', 'sy_report', 'sy_report', 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000011', 'b13e000000000001', 'order_no', 'Order', 'TX', '20', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000012', 'b13e000000000001', 'customer', 'Customer', 'TX', '16', 2, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000013', 'b13e000000000001', 'region', 'Region', 'TX', '50', 3, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000014', 'b13e000000000001', 'order_date', 'Order date', 'DA', '', 4, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000015', 'b13e000000000001', 'order_amount', 'Amount', 'DC', '', 5, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000016', 'b13e000000000001', 'created_by', 'Created by', 'TX', '16', 6, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000017', 'b13e000000000001', 'created_at', 'Created at', 'DT', '', 7, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000018', 'b13e000000000002', 'rpt_name', 'Report', 'TX', '255', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000019', 'b13e000000000002', 'rpt_desc', 'Description', 'TX', '255', 2, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_bnd (af_row_id, bind_id, bind_text, bind_value, bind_table, include_empty_value, is_security_applied, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000021', 1301, 'customer_name', 'af_row_id', 'ap_customer', 1, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000031', 'p_order', 'Order', 'ap_order', 'order', 'Orders', 0, 0, '1', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000032', 'p_sy_report', 'Report', 'sy_report', 'sy_report', 'Reports', 0, 0, '1', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, is_section, is_seq_control, read_only, is_search, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000041', 'b13e000000000031', 'customer', 'customer', 'Customer', 'DD', 'TX', 1301, 1, 1, '150', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000042', 'b13e000000000032', 'rpt_name', 'rpt_name', 'Report', 'TB', 'TX', NULL, 1, 1, '200', 0, 0, 0, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000043', 'b13e000000000032', 'rpt_desc', 'rpt_desc', 'Description', 'TB', 'TX', NULL, 1, 2, '300', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- The report list: page set ps_report, menu "Reports" whose rows open report.aspx (url type 2)
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000051', 'ps_report', 'Reports', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000052', 'b13e000000000051', 'p_sy_report', 1, 'sy_report', 'Report', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000053', 'b13e000000000051', 'p_sy_report', 'rpt_name', 'Report', 1, 1, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000054', 'b13e000000000051', 'p_sy_report', 'rpt_desc', 'Description', 1, 2, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000055', 130, 100, 5, 'Reports', 'ps_report', 'report.aspx', '2', '1', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000056', 'e7029dafbe379f85', 130, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000057', 'c1e5a0b2d3f40e02', 130, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner], owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000058', 'e7029dafbe379f85', 'sy_report', 1, 1, 1, 1, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000059', 'c1e5a0b2d3f40e02', 'sy_report', 1, 0, 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e00000000005a', 'e7029dafbe379f85', 'order', 1, 1, 1, 1, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e00000000005b', 'c1e5a0b2d3f40e02', 'order', 1, 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Object report: orders grouped by region, amount subtotalled per region and in a grand total
-- (grouping, header, subtotal and grand-total fields name the order attributes' af_row_id)
INSERT INTO sy_report (af_row_id, rpt_id, rpt_name, rpt_desc, rpt_base_object, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000061', 'orders_by_region', 'Orders by region', 'Orders grouped by region', 'false', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000062', 'orders_of_region', 'Orders of a region', 'The orders of the region asked for', 'sql', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_report_obj (af_row_id, rpt_id, object_id, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000063', 'b13e000000000061', 'order', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000064', 'b13e000000000062', 'orders_of_region', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_report_att (af_row_id, rpt_id, attrib_sequence, object_id, attrib_id, attrib_name, caption, is_bold, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000071', 'b13e000000000061', 1, 'order', 'region', 'Region', 'Region', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000072', 'b13e000000000061', 2, 'order', 'order_no', 'Order', 'Order', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000073', 'b13e000000000061', 3, 'order', 'customer', 'Customer', 'Customer', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000074', 'b13e000000000061', 4, 'order', 'order_date', 'Order date', 'Order date', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000075', 'b13e000000000061', 5, 'order', 'order_amount', 'Amount', 'Amount', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000076', 'b13e000000000061', 6, 'order', 'created_by', 'Created by', 'Created by', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000077', 'b13e000000000061', 7, 'order', 'created_at', 'Created at', 'Created at', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000078', 'b13e000000000062', 1, 'orders_of_region', 'order_no', 'Order', 'Order', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000079', 'b13e000000000062', 2, 'orders_of_region', 'region', 'Region', 'Region', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e00000000007a', 'b13e000000000062', 3, 'orders_of_region', 'order_amount', 'Amount', 'Amount', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_header_footer (af_row_id, rpt_id, rpt_title, rpt_logo, rpt_page_no, rpt_Date, rpt_foot_text, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000081', 'b13e000000000061', 'Orders by region', 0, 1, 1, 'Internal', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e000000000082', 'b13e000000000062', 'Orders of a region', 0, 1, 0, '', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping (af_row_id, rpt_id, grouping_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000083', 'b13e000000000061', 'b13e000000000013', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping_header (af_row_id, rpt_group_id, header_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000084', 'b13e000000000083', 'b13e000000000013', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping_subtotal (af_row_id, rpt_group_id, subtotal_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000085', 'b13e000000000083', 'b13e000000000015', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping_grand_total (af_row_id, rpt_id, grand_total_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000086', 'b13e000000000061', 'b13e000000000015', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- SQL report: the orders of the region given as $region$
INSERT INTO sy_report_sql (af_row_id, report_base_id, report_base_sql, report_base_param, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e000000000091', 'orders_of_region', 'select order_no, region, order_amount from ap_order where region = ''$region$''', '', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Report access of the roles
INSERT INTO sy_report_acc (af_row_id, report_id, role_id, is_accessible, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('b13e0000000000a1', 'b13e000000000061', 'e7029dafbe379f85', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e0000000000a2', 'b13e000000000061', 'c1e5a0b2d3f40e02', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e0000000000a3', 'b13e000000000062', 'e7029dafbe379f85', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b13e0000000000a4', 'b13e000000000062', 'c1e5a0b2d3f40e02', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

-- Object report (rpt_base_object 'object'): its attributes, grouping, subtotal and grand total name the
-- order attributes by their sy_obj_att af_row_id; orders grouped by region, amount totalled
INSERT INTO sy_report (af_row_id, rpt_id, rpt_name, rpt_desc, rpt_base_object, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000001', 'order_totals_by_region', 'Order totals by region', 'Order amounts totalled per region', 'object', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_report_obj (af_row_id, rpt_id, object_id, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000002', '2500000000000001', 'order', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_report_att (af_row_id, rpt_id, attrib_sequence, object_id, attrib_id, attrib_name, caption, is_bold, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000011', '2500000000000001', 1, 'order', 'b13e000000000013', 'Region', 'Region', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2500000000000012', '2500000000000001', 2, 'order', 'b13e000000000011', 'Order', 'Order', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2500000000000013', '2500000000000001', 3, 'order', 'b13e000000000012', 'Customer', 'Customer', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2500000000000014', '2500000000000001', 4, 'order', 'b13e000000000015', 'Amount', 'Amount', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2500000000000015', '2500000000000001', 5, 'order', 'b13e000000000016', 'Created by', 'Created by', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2500000000000016', '2500000000000001', 6, 'order', 'b13e000000000017', 'Created at', 'Created at', 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_header_footer (af_row_id, rpt_id, rpt_title, rpt_logo, rpt_page_no, rpt_Date, rpt_foot_text, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000021', '2500000000000001', 'Order totals by region', 0, 1, 1, '', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping (af_row_id, rpt_id, grouping_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000022', '2500000000000001', 'b13e000000000013', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping_header (af_row_id, rpt_group_id, header_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000023', '2500000000000022', 'b13e000000000013', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping_subtotal (af_row_id, rpt_group_id, subtotal_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000024', '2500000000000022', 'b13e000000000015', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO report_grouping_grand_total (af_row_id, rpt_id, grand_total_field, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000025', '2500000000000001', 'b13e000000000015', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_report_acc (af_row_id, report_id, role_id, is_accessible, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2500000000000026', '2500000000000001', 'e7029dafbe379f85', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2500000000000027', '2500000000000001', 'c1e5a0b2d3f40e02', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

-- Dashboards (job 12) over the sales table ap_sales: afadmin's default dashboard "Sales dashboard"
-- with a column chart from a sy_report_sql query with the parameter $minamount$, a table widget
-- from a query, a pie chart from an object report and an inactive line chart; outside the
-- dashboard, a table widget from an object report with source filters (clerk sees its own and
-- unowned rows of it) and one from a query whose parameters mix [Label][table.column] and $name$.
-- sy_dashboard and sy_dashboard_widgets hold what DashboardDesigner.aspx lists (the dashboard's
-- layout in columns and its widgets in order); no class in src/ reads them.

CREATE TABLE sy_dashboard (
    af_row_id nvarchar(16), dashboard_name nvarchar(255), layout_style int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_dashboard_widgets (
    af_row_id nvarchar(16), dashboard_id nvarchar(16), widget_id nvarchar(16), seq int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_sales (
    af_row_id nvarchar(16), region nvarchar(50), product nvarchar(50), amount int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Sales: afadmin's, one of clerk's and one without owner
INSERT INTO ap_sales (af_row_id, region, product, amount, owner_id) VALUES
    ('0ac7b0060d5c91c8', 'North', 'Widgets', 120, 'e51e0327224a2eb9'),
    ('ee4c00b99ad922d0', 'North', 'Nuts & Bolts', 80, 'e51e0327224a2eb9'),
    ('23d2e599d5edeb7c', 'South', 'Widgets', 200, 'e51e0327224a2eb9'),
    ('048ce21898f4d444', 'South', 'Nuts & Bolts', 40, 'e51e0327224a2eb9'),
    ('678d11725c08f317', 'East', 'Widgets', 60, 'e51e0327224a2eb9'),
    ('0b9d84cbbe09e69d', 'West', 'Nuts & Bolts', 300, 'e51e0327224a2eb9'),
    ('a4471003bb4b5930', 'North', 'Nuts & Bolts', 25, 'c1e5a0b2d3f40e01'),
    ('0a8b16cccbc89adf', 'East', 'Nuts & Bolts', 15, NULL);

-- The sales object and its page (region and amount), source of the object reports
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes)
VALUES ('9f1f80331fe944d2', 'sales', 'ap_sales', 0, 0, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_seq, is_key, is_primary) VALUES
    ('d54f6f5c223a63ce', '9f1f80331fe944d2', 'region', 'Region', 'TX', 1, 0, 0),
    ('83cfd59343f697c2', '9f1f80331fe944d2', 'amount', 'Amount', 'NU', 2, 0, 0);
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, multiple_recs_page, first_row_caption_only,
    page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled)
VALUES ('580ec66b268d1341', 'p_sales', 'Sales', 'ap_sales', 'sales', 0, 0, '1', 2, 0, 0);
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_visible, control_seq, is_section, is_seq_control, read_only) VALUES
    ('d568085bb89384c6', '580ec66b268d1341', 'region', 'region', 'Region', 'TB', 'TX', 1, 1, 0, 0, 0),
    ('cb76a3b8acc1400f', '580ec66b268d1341', 'amount', 'amount', 'Amount', 'TB', 'NU', 1, 2, 0, 0, 0);

-- Queries: totals by region from a minimum amount; every sale; the sales of a region from a minimum amount
INSERT INTO sy_report_sql (af_row_id, report_base_id, report_base_sql, report_base_param) VALUES
    ('2a8b7534162dadc6', 'sales_by_region',
     'select region, sum(amount) as total from ap_sales where amount >= ''$minamount$'' group by region order by region', ''),
    ('841ad52c3b284b2c', 'sales_list',
     'select product, region, amount from ap_sales order by product, region, amount', ''),
    ('ded63e5666f97763', 'sales_of_region',
     'select product, amount from ap_sales where region = ''$Region$'' and amount >= ''$minimum$'' order by product, amount',
     'parameters [Region][ap_sales.region]=''North'', $minimum$=0');

-- Object reports: product and amount of every sale; region and amount of the North and South sales
INSERT INTO sy_report (af_row_id, rpt_id, rpt_name, rpt_base_object, source_filter_grouping) VALUES
    ('a7c3cec89984167c', 'sales_amounts', 'Sales amounts', 'false', NULL),
    ('677c37bde44e625a', 'north_south_sales', 'Northern and southern sales', 'object', '1 or 2');
INSERT INTO sy_report_att (af_row_id, rpt_id, attrib_sequence, object_id, attrib_id, attrib_name, caption, is_bold) VALUES
    ('28c750f983e02350', 'a7c3cec89984167c', 1, 'sales', 'product', 'Product', 'Product', 0),
    ('06706a5bfd6b5233', 'a7c3cec89984167c', 2, 'sales', 'amount', 'Amount', 'Amount', 0),
    ('966a0a136beabb1f', '677c37bde44e625a', 1, 'sales', 'd54f6f5c223a63ce', 'Region', '', 0),
    ('b8df3946b005720c', '677c37bde44e625a', 2, 'sales', '83cfd59343f697c2', 'Amount', 'Amount', 0);
INSERT INTO sy_report_source_filter (af_row_id, rpt_id, sequence, field, condition, field_value) VALUES
    ('03cd0a65e0970a4f', '677c37bde44e625a', 1, 'd568085bb89384c6', 'EQ', 'North'),
    ('70409f89126c5deb', '677c37bde44e625a', 2, 'd568085bb89384c6', 'EQ', 'South');

-- Widgets and their axes
INSERT INTO sy_widgets (af_row_id, name, header, description, source_type, source, chart_type, active,
    ignore_owner_security, show_legend, legend_position) VALUES
    ('ce2e7dd9349dd06b', 'Sales by region', 'Sales by region', 'Total amount per region', 'query', '2a8b7534162dadc6', 'column2d', 1, 0, 1, 'right'),
    ('10d8c96cfc7f03fa', 'Sales list', 'Sales list', 'Every sale', 'query', '841ad52c3b284b2c', 'table', 1, 0, 0, ''),
    ('6201150de0a7f3f4', 'Amount by product', 'Amount by product', 'Sales amounts report', 'report', 'a7c3cec89984167c', 'pie2d', 1, 0, 1, 'right'),
    ('7a5a9a216b718bbb', 'Monthly trend', 'Monthly trend', 'Not in use', 'query', '841ad52c3b284b2c', 'line2d', 0, 0, 1, 'right'),
    ('f402707859534753', 'Northern and southern sales', 'Northern and southern sales', 'Object report with source filters', 'report', '677c37bde44e625a', 'table', 1, 0, 0, ''),
    ('be78910b6d6b64dd', 'Sales of a region', 'Sales of a region', 'Query with a region and a minimum amount', 'query', 'ded63e5666f97763', 'table', 1, 0, 0, '');
INSERT INTO sy_widget_ordinates (af_row_id, widget, axis_type, axis_column) VALUES
    ('74412950a57b7406', 'ce2e7dd9349dd06b', 'X', 'region'),
    ('02c1a5c5446112b5', 'ce2e7dd9349dd06b', 'Y', 'total'),
    ('2f89f967c02087d4', '6201150de0a7f3f4', 'X', 'Product'),
    ('8c7c363adfb54fdb', '6201150de0a7f3f4', 'Y', 'Amount'),
    ('e2631204b985b0a8', '7a5a9a216b718bbb', 'X', 'region'),
    ('a30ab4917491a1f5', '7a5a9a216b718bbb', 'Y', 'amount');

-- The dashboard, two columns, and afadmin's default dashboard
INSERT INTO sy_dashboard (af_row_id, dashboard_name, layout_style) VALUES ('eb44b7b4ce5b3d80', 'Sales dashboard', 2);
INSERT INTO sy_dashboard_widgets (af_row_id, dashboard_id, widget_id, seq) VALUES
    ('7e7927ffc253207d', 'eb44b7b4ce5b3d80', 'ce2e7dd9349dd06b', 1),
    ('a4c58c3152e871f0', 'eb44b7b4ce5b3d80', '10d8c96cfc7f03fa', 2),
    ('b99c785f2fd3f01d', 'eb44b7b4ce5b3d80', '6201150de0a7f3f4', 3),
    ('a4e6640037ba55be', 'eb44b7b4ce5b3d80', '7a5a9a216b718bbb', 4);
UPDATE sy_usr SET default_dashboard = 'eb44b7b4ce5b3d80' WHERE af_row_id = 'e51e0327224a2eb9';

-- Administration > Dashboard opens DashboardDesigner.aspx, which goes on to the user's default
-- dashboard (security.GetDashboardNavigateURL)
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES ('ee51f42e396a4d68', 'ps_dashboard', 'Dashboards');
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type,
    menu_click, is_active)
VALUES ('9efd4a10ee5f1796', 112, 110, 2, 'Dashboard', 'ps_dashboard', 'DashboardDesigner.aspx', '2', '2', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES ('c826c887357fd7fc', 'e7029dafbe379f85', 112, 1);

-- Audit columns of the rows above (the unowned sale keeps no owner)
UPDATE ap_sales SET created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_obj SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_obj_att SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_pg SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_pg_ctr SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_report_sql SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_report SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_report_att SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_report_source_filter SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_widgets SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_widget_ordinates SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_dashboard SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_dashboard_widgets SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_pgs SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_mnu SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_rol_acc SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;

-- Administration > Widgets lists the widgets (object "widget" over sy_widgets); a widget's Edit opens
-- WidgetDesigner.aspx with its key (pageset_url_type 2)
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes) VALUES
    ('2200000000000101', 'widget', 'sy_widgets', 0, 0, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary) VALUES
    ('2200000000000111', '2200000000000101', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0),
    ('2200000000000112', '2200000000000101', 'name', 'name', 'TX', '255', 2, 0, 0),
    ('2200000000000113', '2200000000000101', 'source_type', 'source_type', 'TX', '20', 3, 0, 0),
    ('2200000000000114', '2200000000000101', 'chart_type', 'chart_type', 'TX', '50', 4, 0, 0),
    ('2200000000000115', '2200000000000101', 'modified_at', 'modified_at', 'DT', NULL, 5, 0, 0);
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES ('2200000000000121', 'ps_widget', 'Widgets');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled) VALUES
    ('2200000000000122', 'p_widget', 'Widget', 'sy_widgets', 'widget', NULL, 0, 0, '1', 2, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name) VALUES
    ('2200000000000123', '2200000000000121', 'p_widget', 1, 'widget', 'Widget');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, section_name, is_section, is_seq_control, read_only,
    input_mask_format, default_value) VALUES
    ('2200000000000131', '2200000000000122', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('2200000000000132', '2200000000000122', 'name', 'name', 'Name', 'TB', 'TX', NULL, 1, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('2200000000000133', '2200000000000122', 'source_type', 'source_type', 'Source', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('2200000000000134', '2200000000000122', 'chart_type', 'chart_type', 'Chart', 'TB', 'TX', NULL, 1, 4, '', NULL, 0, 0, 0, NULL, NULL),
    ('2200000000000135', '2200000000000122', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 5, '', NULL, 0, 0, 0, NULL, NULL);
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('2200000000000141', '2200000000000121', 'p_widget', 'name', 'Name', 1, 1, 0),
    ('2200000000000142', '2200000000000121', 'p_widget', 'source_type', 'Source', 1, 2, 0),
    ('2200000000000143', '2200000000000121', 'p_widget', 'chart_type', 'Chart', 1, 3, 0);
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type,
    menu_click, is_active)
VALUES ('2200000000000151', 222, 110, 3, 'Widgets', 'ps_widget', 'WidgetDesigner.aspx', '2', '1', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES ('2200000000000152', 'e7029dafbe379f85', 222, 1);
GO

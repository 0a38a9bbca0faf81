-- Dashboards (job 12): afadmin's default dashboard "Sales dashboard" with four widgets over ap_sales:
-- a column chart from a sy_report_sql query with the parameter $minamount$, a table widget from a
-- query, a pie chart from an object report and an inactive line chart.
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

INSERT INTO ap_sales (af_row_id, region, product, amount, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('0ac7b0060d5c91c8', 'North', 'Widgets', 120, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('ee4c00b99ad922d0', 'North', 'Gadgets', 80, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('23d2e599d5edeb7c', 'South', 'Widgets', 200, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('048ce21898f4d444', 'South', 'Gadgets', 40, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('678d11725c08f317', 'East', 'Widgets', 60, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('0b9d84cbbe09e69d', 'West', 'Gadgets', 300, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- The sales object, source of the object report
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes,
    owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('9f1f80331fe944d2', 'sales', 'ap_sales', 0, 0, 0,
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Queries: totals by region from a minimum amount, and every sale
INSERT INTO sy_report_sql (af_row_id, report_base_id, report_base_sql, report_base_param,
    owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2a8b7534162dadc6', 'sales_by_region',
     'select region, sum(amount) as total from ap_sales where amount >= ''$minamount$'' group by region order by region', '',
     'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('841ad52c3b284b2c', 'sales_list',
     'select product, region, amount from ap_sales order by product, region', '',
     'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Object report over sales: product and amount
INSERT INTO sy_report (af_row_id, rpt_id, rpt_name, rpt_base_object, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('a7c3cec89984167c', 'sales_amounts', 'Sales amounts', 'false',
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_report_att (af_row_id, rpt_id, attrib_sequence, object_id, attrib_id, attrib_name, caption, is_bold,
    owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('28c750f983e02350', 'a7c3cec89984167c', 1, 'sales', 'product', 'Product', 'Product', 0,
     'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('06706a5bfd6b5233', 'a7c3cec89984167c', 2, 'sales', 'amount', 'Amount', 'Amount', 0,
     'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Widgets and their axes
INSERT INTO sy_widgets (af_row_id, name, header, description, source_type, source, chart_type, active,
    ignore_owner_security, show_legend, legend_position, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('ce2e7dd9349dd06b', 'Sales by region', 'Sales by region', 'Total amount per region', 'query', '2a8b7534162dadc6',
     'column2d', 1, 0, 1, 'right', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('10d8c96cfc7f03fa', 'Sales list', 'Sales list', 'Every sale', 'query', '841ad52c3b284b2c',
     'table', 1, 0, 0, '', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('6201150de0a7f3f4', 'Amount by product', 'Amount by product', 'Sales amounts report', 'report', 'a7c3cec89984167c',
     'pie2d', 1, 0, 1, 'right', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('7a5a9a216b718bbb', 'Monthly trend', 'Monthly trend', 'Not in use', 'query', '841ad52c3b284b2c',
     'line2d', 0, 0, 1, 'right', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_widget_ordinates (af_row_id, widget, axis_type, axis_column, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('74412950a57b7406', 'ce2e7dd9349dd06b', 'X', 'region', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('02c1a5c5446112b5', 'ce2e7dd9349dd06b', 'Y', 'total', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('2f89f967c02087d4', '6201150de0a7f3f4', 'X', 'Product', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('8c7c363adfb54fdb', '6201150de0a7f3f4', 'Y', 'Amount', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('e2631204b985b0a8', '7a5a9a216b718bbb', 'X', 'region', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a30ab4917491a1f5', '7a5a9a216b718bbb', 'Y', 'amount', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- The dashboard, two columns, and afadmin's default dashboard
INSERT INTO sy_dashboard (af_row_id, dashboard_name, layout_style, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('eb44b7b4ce5b3d80', 'Sales dashboard', 2,
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_dashboard_widgets (af_row_id, dashboard_id, widget_id, seq, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('7e7927ffc253207d', 'eb44b7b4ce5b3d80', 'ce2e7dd9349dd06b', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a4c58c3152e871f0', 'eb44b7b4ce5b3d80', '10d8c96cfc7f03fa', 2, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('b99c785f2fd3f01d', 'eb44b7b4ce5b3d80', '6201150de0a7f3f4', 3, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a4e6640037ba55be', 'eb44b7b4ce5b3d80', '7a5a9a216b718bbb', 4, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
UPDATE sy_usr SET default_dashboard = 'eb44b7b4ce5b3d80' WHERE af_row_id = 'e51e0327224a2eb9';

-- Administration > Dashboard opens DashboardDesigner.aspx, which goes on to the user's default
-- dashboard (security.GetDashboardNavigateURL)
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('ee51f42e396a4d68', 'ps_dashboard', 'Dashboards',
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type,
    menu_click, is_active, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('9efd4a10ee5f1796', 112, 110, 2, 'Dashboard', 'ps_dashboard', 'DashboardDesigner.aspx', '2', '2', 1,
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('c826c887357fd7fc', 'e7029dafbe379f85', 112, 1,
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

-- Rows for the transaction document (TransDoc.aspx): the object "invoice" (table ap_invoice, page
-- p_invoice, page set ps_invoice) and its line items "invoice_line" (table ap_invoice_line, page
-- p_invline, page set ps_invline), tied by sy_transaction_document. The lines total their quantity
-- and amount (sy_trans_doc_totals); a quantity change sets the amount to quantity x unit price
-- (sy_pg_ctr_evnt). The invoice's tax is its tax rate on the amounts of the taxable lines, and its
-- grand total the amounts plus the tax (sy_trans_doc_tax, sy_trans_doc_grand_total: the page reads
-- them into the tables TaxRecords and GrandTotal that DynamicDisplayI draws). The menu "Invoices"
-- (pageset_url_type 4) edits through TransDoc.aspx.

CREATE TABLE ap_invoice (
    af_row_id nvarchar(16), invoice_no int, customer_name nvarchar(100), invoice_date datetime,
    tax_rate decimal(18,4), tax_amount decimal(18,4), grand_total decimal(18,4),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_invoice_line (
    af_row_id nvarchar(16), invoice_id nvarchar(16), item nvarchar(100), quantity int, unit_price decimal(18,4),
    amount decimal(18,4), taxable bit,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_invoice_qty (af_row_id nvarchar(16), qty int);
CREATE TABLE sy_trans_doc_tax (
    af_row_id nvarchar(16), master_object nvarchar(16), percentage_field nvarchar(128), master_field nvarchar(128),
    child_field nvarchar(128), taxable_field nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE sy_trans_doc_grand_total (
    af_row_id nvarchar(16), master_object nvarchar(16), grand_total_attrib_id nvarchar(128),
    associated_child_attrib_id nvarchar(128),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
GO

-- Objects, attributes, the lines' key to the invoice and rights
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes) VALUES
    ('d0c0000000000001', 'invoice', 'ap_invoice', 0, 0, 0),
    ('d0c0000000000002', 'invoice_line', 'ap_invoice_line', 0, 1, 0);
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary, attrib_description) VALUES
    ('d0c0000000000101', 'd0c0000000000001', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0, NULL),
    ('d0c0000000000102', 'd0c0000000000001', 'invoice_no', 'invoice_no', 'AN', NULL, 2, 0, 0, NULL),
    ('d0c0000000000103', 'd0c0000000000001', 'customer_name', 'customer_name', 'TX', '100', 3, 0, 0, NULL),
    ('d0c0000000000104', 'd0c0000000000001', 'invoice_date', 'invoice_date', 'DA', NULL, 4, 0, 0, NULL),
    ('d0c0000000000105', 'd0c0000000000001', 'tax_rate', 'tax_rate', 'DC', NULL, 5, 0, 0, 'Tax %'),
    ('d0c0000000000106', 'd0c0000000000001', 'tax_amount', 'tax_amount', 'DC', NULL, 6, 0, 0, 'Tax'),
    ('d0c0000000000107', 'd0c0000000000001', 'grand_total', 'grand_total', 'DC', NULL, 7, 0, 0, 'Grand total'),
    ('d0c0000000000108', 'd0c0000000000001', 'created_by', 'created_by', 'TX', '16', 8, 0, 0, NULL),
    ('d0c0000000000109', 'd0c0000000000001', 'created_at', 'created_at', 'DT', NULL, 9, 0, 0, NULL),
    ('d0c0000000000110', 'd0c0000000000001', 'modified_by', 'modified_by', 'TX', '16', 10, 0, 0, NULL),
    ('d0c0000000000111', 'd0c0000000000001', 'modified_at', 'modified_at', 'DT', NULL, 11, 0, 0, NULL),
    ('d0c0000000000121', 'd0c0000000000002', 'af_row_id', 'af_row_id', 'TX', '16', 1, 1, 0, NULL),
    ('d0c0000000000122', 'd0c0000000000002', 'invoice_id', 'invoice_id', 'TX', '16', 2, 0, 0, NULL),
    ('d0c0000000000123', 'd0c0000000000002', 'item', 'item', 'TX', '100', 3, 0, 0, NULL),
    ('d0c0000000000124', 'd0c0000000000002', 'quantity', 'quantity', 'NU', NULL, 4, 0, 0, NULL),
    ('d0c0000000000125', 'd0c0000000000002', 'unit_price', 'unit_price', 'DC', NULL, 5, 0, 0, NULL),
    ('d0c0000000000126', 'd0c0000000000002', 'amount', 'amount', 'DC', NULL, 6, 0, 0, NULL),
    ('d0c0000000000127', 'd0c0000000000002', 'taxable', 'taxable', 'BO', NULL, 7, 0, 0, NULL),
    ('d0c0000000000128', 'd0c0000000000002', 'created_by', 'created_by', 'TX', '16', 8, 0, 0, NULL),
    ('d0c0000000000129', 'd0c0000000000002', 'created_at', 'created_at', 'DT', NULL, 9, 0, 0, NULL),
    ('d0c0000000000130', 'd0c0000000000002', 'modified_by', 'modified_by', 'TX', '16', 10, 0, 0, NULL),
    ('d0c0000000000131', 'd0c0000000000002', 'modified_at', 'modified_at', 'DT', NULL, 11, 0, 0, NULL);
INSERT INTO sy_obj_mas_detail (af_row_id, object_id, master_obj, attrib_id, attrib_name, display_att)
VALUES ('d0c0000000000201', 'd0c0000000000002', 'invoice', 'invoice_id', 'Invoice', 'invoice_no');
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner]) VALUES
    ('d0c0000000000301', 'e7029dafbe379f85', 'invoice', 1, 1, 1, 1, 1),
    ('d0c0000000000302', 'e7029dafbe379f85', 'invoice_line', 1, 1, 1, 1, 1);

-- Quantities of the drop-down
INSERT INTO sy_bnd (af_row_id, bind_id, bind_text, bind_value, bind_table, include_empty_value, is_security_applied)
VALUES ('d0c0000000000401', 7141, 'qty', 'qty', 'ap_invoice_qty', 1, 0);
INSERT INTO ap_invoice_qty (af_row_id, qty) VALUES
    ('d0c0000000000411', 1), ('d0c0000000000412', 2), ('d0c0000000000413', 3), ('d0c0000000000414', 4),
    ('d0c0000000000415', 5), ('d0c0000000000416', 6), ('d0c0000000000417', 7), ('d0c0000000000418', 8),
    ('d0c0000000000419', 9), ('d0c0000000000420', 10);

-- Page sets, pages and controls
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES
    ('d0c0000000000801', 'ps_invoice', 'Invoices'),
    ('d0c0000000000811', 'ps_invline', 'Invoice lines');
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled) VALUES
    ('d0c0000000000802', 'p_invoice', 'Invoice', 'ap_invoice', 'invoice', 0, 0, '1', 2, 0, 0),
    ('d0c0000000000812', 'p_invline', 'Lines', 'ap_invoice_line', 'invoice_line', 1, 1, '1', 5, 0, 0);
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name) VALUES
    ('d0c0000000000803', 'd0c0000000000801', 'p_invoice', 1, 'invoice', 'Invoice'),
    ('d0c0000000000813', 'd0c0000000000811', 'p_invline', 1, 'invoice_line', 'Lines');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, section_name, is_section, is_seq_control, read_only,
    input_mask_format, default_value) VALUES
    ('d0c0000000000901', 'd0c0000000000802', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000902', 'd0c0000000000802', 'invoice_no', 'invoice_no', 'Invoice no', 'AN', 'NU', NULL, 1, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000903', 'd0c0000000000802', 'customer_name', 'customer_name', 'Customer', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000904', 'd0c0000000000802', 'invoice_date', 'invoice_date', 'Date', 'DA', 'DA', NULL, 1, 4, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000905', 'd0c0000000000802', 'tax_rate', 'tax_rate', 'Tax %', 'TB', 'DC', NULL, 1, 5, '60', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000906', 'd0c0000000000802', 'tax_amount', 'tax_amount', 'Tax', 'TB', 'DC', NULL, 1, 6, '80', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000907', 'd0c0000000000802', 'grand_total', 'grand_total', 'Grand total', 'TB', 'DC', NULL, 1, 7, '80', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000908', 'd0c0000000000802', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 8, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000909', 'd0c0000000000802', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 9, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000910', 'd0c0000000000802', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 10, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000911', 'd0c0000000000802', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 11, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000921', 'd0c0000000000812', 'af_row_id', 'af_row_id', 'Row id', 'TB', 'TX', NULL, 0, 1, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000922', 'd0c0000000000812', 'invoice_id', 'invoice_id', 'Invoice', 'TB', 'TX', NULL, 0, 2, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000923', 'd0c0000000000812', 'item', 'item', 'Item', 'TB', 'TX', NULL, 1, 3, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000924', 'd0c0000000000812', 'quantity', 'quantity', 'Quantity', 'DD', 'NU', 7141, 1, 4, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000925', 'd0c0000000000812', 'unit_price', 'unit_price', 'Unit price', 'TB', 'DC', NULL, 1, 5, '70', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000926', 'd0c0000000000812', 'amount', 'amount', 'Amount', 'TB', 'DC', NULL, 1, 6, '80', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000927', 'd0c0000000000812', 'taxable', 'taxable', 'Taxable', 'CB', 'BO', NULL, 1, 7, '', NULL, 0, 0, 0, NULL, 'true'),
    ('d0c0000000000928', 'd0c0000000000812', 'created_by', 'created_by', 'Created by', 'TB', 'TX', NULL, 0, 8, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000929', 'd0c0000000000812', 'created_at', 'created_at', 'Created at', 'TB', 'DT', NULL, 0, 9, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000930', 'd0c0000000000812', 'modified_by', 'modified_by', 'Modified by', 'TB', 'TX', NULL, 0, 10, '', NULL, 0, 0, 0, NULL, NULL),
    ('d0c0000000000931', 'd0c0000000000812', 'modified_at', 'modified_at', 'Modified at', 'TB', 'DT', NULL, 0, 11, '', NULL, 0, 0, 0, NULL, NULL);
INSERT INTO sy_pg_ctr_evnt (af_row_id, page_id, source_control, target_control, expression, event_type, target_trigger_values)
VALUES ('d0c0000000000941', 'd0c0000000000812', 'quantity', 'amount', '[quantity]*[unit_price]', 'calc', NULL),
    ('d0c0000000000942', 'd0c0000000000812', 'unit_price', 'amount', '[quantity]*[unit_price]', 'calc', NULL);

-- The document: lines of p_invoice in p_invline, their totals, tax and grand total
INSERT INTO sy_transaction_document (af_row_id, master_object, child_object, sort_by)
VALUES ('d0c0000000001001', 'd0c0000000000802', 'd0c0000000000812', 'created_at, item');
INSERT INTO sy_trans_doc_totals (af_row_id, page_id, attrib_id) VALUES
    ('d0c0000000001011', 'd0c0000000000812', 'quantity'),
    ('d0c0000000001012', 'd0c0000000000812', 'amount');
INSERT INTO sy_trans_doc_tax (af_row_id, master_object, percentage_field, master_field, child_field, taxable_field)
VALUES ('d0c0000000001021', 'd0c0000000000802', 'tax_rate', 'tax_amount', 'amount', 'taxable');
INSERT INTO sy_trans_doc_grand_total (af_row_id, master_object, grand_total_attrib_id, associated_child_attrib_id)
VALUES ('d0c0000000001031', 'd0c0000000000802', 'grand_total', 'amount');

-- List columns of the invoices (DisplayGrid.aspx)
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search) VALUES
    ('d0c0000000001101', 'd0c0000000000801', 'p_invoice', 'invoice_no', 'Invoice no', 1, 1, 0),
    ('d0c0000000001102', 'd0c0000000000801', 'p_invoice', 'customer_name', 'Customer', 1, 2, 0),
    ('d0c0000000001103', 'd0c0000000000801', 'p_invoice', 'grand_total', 'Grand total', 1, 3, 0);

-- Menu "Invoices" under Sales, opening its records in TransDoc.aspx, for the administrator role
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active)
VALUES ('d0c0000000001201', 170, 100, 8, 'Invoices', 'ps_invoice', NULL, '4', '1', 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES ('d0c0000000001202', 'e7029dafbe379f85', 170, 1);
GO

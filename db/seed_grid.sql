-- List job (DisplayGrid.aspx): the customer object that fills the page set ps_customer (menu
-- "Customers" of seed_site.sql) and the category object its category column is bound to.
-- 34 customers, 10 records a page: afadmin sees all 34 (4 pages, the last one part full); clerk
-- (custodian filter "mr") sees its own 26 and the 4 without owner, 30 (3 full pages). City is the
-- quick-search column (12 in Oslo), the name is searched by the object search. The clerk role may
-- read and edit customers but not create or delete them.

CREATE TABLE ap_category (
    af_row_id nvarchar(16), category_name nvarchar(100),
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);
CREATE TABLE ap_customer (
    af_row_id nvarchar(16), customer_name nvarchar(100), city nvarchar(50), category nvarchar(16), credit_limit int,
    owner_id nvarchar(16), created_by nvarchar(16), created_at datetime, modified_by nvarchar(16), modified_at datetime
);

INSERT INTO ap_category (af_row_id, category_name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0ca7e00000001', 'Retail', NULL, 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0ca7e00000002', 'Wholesale', NULL, 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0ca7e00000003', 'Online', NULL, 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

INSERT INTO ap_customer (af_row_id, customer_name, city, category, credit_limit, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0c05700000001', 'Nordic Timber', 'Oslo', 'a5c0ca7e00000002', 8000, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-02-01 08:01:00', 'e51e0327224a2eb9', '2024-02-01 08:01:00'),
    ('a5c0c05700000002', 'Alder Foods', 'Bergen', 'a5c0ca7e00000003', 2000, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-02-01 08:02:00', 'e51e0327224a2eb9', '2024-02-01 08:02:00'),
    ('a5c0c05700000003', 'Quay Marine', 'Oslo', 'a5c0ca7e00000001', 9000, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-02-01 08:03:00', 'e51e0327224a2eb9', '2024-02-01 08:03:00'),
    ('a5c0c05700000004', 'Birch Textiles', 'Paris', 'a5c0ca7e00000002', 3000, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-02-01 08:04:00', 'e51e0327224a2eb9', '2024-02-01 08:04:00'),
    ('a5c0c05700000005', 'Harbor Tools', 'Rome', 'a5c0ca7e00000003', 10000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:05:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:05:00'),
    ('a5c0c05700000006', 'Zenith Print', 'Oslo', 'a5c0ca7e00000001', 4000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:06:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:06:00'),
    ('a5c0c05700000007', 'Maple Dairy', 'Bergen', 'a5c0ca7e00000002', 11000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:07:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:07:00'),
    ('a5c0c05700000008', 'Orion Freight', 'Paris', 'a5c0ca7e00000003', 5000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:08:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:08:00'),
    ('a5c0c05700000009', 'Cobalt Games', 'Oslo', 'a5c0ca7e00000001', 12000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:09:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:09:00'),
    ('a5c0c05700000010', 'Fjord Fisheries', 'Rome', 'a5c0ca7e00000002', 6000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:10:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:10:00'),
    ('a5c0c05700000011', 'Lumen Lighting', 'Bergen', 'a5c0ca7e00000003', 13000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:11:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:11:00'),
    ('a5c0c05700000012', 'Granite Works', 'Oslo', 'a5c0ca7e00000001', 7000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:12:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:12:00'),
    ('a5c0c05700000013', 'Pine Bakery', 'Paris', 'a5c0ca7e00000002', 1000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:13:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:13:00'),
    ('a5c0c05700000014', 'Delta Optics', 'Oslo', 'a5c0ca7e00000003', 8000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:14:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:14:00'),
    ('a5c0c05700000015', 'Kestrel Air', 'Rome', 'a5c0ca7e00000001', 2000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:15:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:15:00'),
    ('a5c0c05700000016', 'Juniper Books', 'Bergen', 'a5c0ca7e00000002', 9000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:16:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:16:00'),
    ('a5c0c05700000017', 'Ember Coffee', 'Oslo', 'a5c0ca7e00000003', 3000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:17:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:17:00'),
    ('a5c0c05700000018', 'Vista Glass', 'Paris', 'a5c0ca7e00000001', 10000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:18:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:18:00'),
    ('a5c0c05700000019', 'Tundra Outdoor', 'Rome', 'a5c0ca7e00000002', 4000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:19:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:19:00'),
    ('a5c0c05700000020', 'Falcon Steel', 'Oslo', 'a5c0ca7e00000003', 11000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:20:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:20:00'),
    ('a5c0c05700000021', 'Indigo Dyes', 'Bergen', 'a5c0ca7e00000001', 5000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:21:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:21:00'),
    ('a5c0c05700000022', 'Willow Crafts', 'Paris', 'a5c0ca7e00000002', 12000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:22:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:22:00'),
    ('a5c0c05700000023', 'Yarrow Herbs', 'Oslo', 'a5c0ca7e00000003', 6000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:23:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:23:00'),
    ('a5c0c05700000024', 'Saffron Spices', 'Rome', 'a5c0ca7e00000001', 13000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:24:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:24:00'),
    ('a5c0c05700000025', 'Echo Audio', 'Bergen', 'a5c0ca7e00000002', 7000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:25:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:25:00'),
    ('a5c0c05700000026', 'Ridge Cycles', 'Oslo', 'a5c0ca7e00000003', 1000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:26:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:26:00'),
    ('a5c0c05700000027', 'Umber Pottery', 'Paris', 'a5c0ca7e00000001', 8000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:27:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:27:00'),
    ('a5c0c05700000028', 'Hazel Toys', 'Rome', 'a5c0ca7e00000002', 2000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:28:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:28:00'),
    ('a5c0c05700000029', 'Basil Kitchen', 'Oslo', 'a5c0ca7e00000003', 9000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:29:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:29:00'),
    ('a5c0c05700000030', 'Xenon Labs', 'Bergen', 'a5c0ca7e00000001', 3000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-02-01 08:30:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:30:00'),
    ('a5c0c05700000031', 'Copper Kettle', 'Paris', 'a5c0ca7e00000002', 10000, NULL, 'c1e5a0b2d3f40e01', '2024-02-01 08:31:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:31:00'),
    ('a5c0c05700000032', 'North Wind Sails', 'Oslo', 'a5c0ca7e00000003', 4000, NULL, 'c1e5a0b2d3f40e01', '2024-02-01 08:32:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:32:00'),
    ('a5c0c05700000033', 'Garnet Jewels', 'Rome', 'a5c0ca7e00000001', 11000, NULL, 'c1e5a0b2d3f40e01', '2024-02-01 08:33:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:33:00'),
    ('a5c0c05700000034', 'Polar Ice', 'Bergen', 'a5c0ca7e00000002', 5000, NULL, 'c1e5a0b2d3f40e01', '2024-02-01 08:34:00', 'c1e5a0b2d3f40e01', '2024-02-01 08:34:00');

-- Objects, their attributes and the bind of the category column
INSERT INTO sy_obj (af_row_id, object_id, object_table, is_composite, is_child, associate_notes, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000001', 'customer', 'ap_customer', 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000002', 'category', 'ap_category', 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_size, attrib_seq, is_key, is_primary, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000011', 'a5c0000000000001', 'customer_name', 'Name', 'TX', '100', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000012', 'a5c0000000000001', 'city', 'City', 'TX', '50', 2, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000013', 'a5c0000000000001', 'category', 'Category', 'TX', '16', 3, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000014', 'a5c0000000000001', 'credit_limit', 'Credit limit', 'NU', '', 4, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000015', 'a5c0000000000002', 'category_name', 'Category', 'TX', '100', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_bnd (af_row_id, bind_id, bind_text, bind_value, bind_table, include_empty_value, is_security_applied, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000021', 2, 'category_name', 'af_row_id', 'ap_category', 1, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Pages, page sets and their list and search columns
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_desc, multiple_recs_page,
    first_row_caption_only, page_view, control_per_row, is_next_step_enabled, is_rel_info_enabled, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000031', 'p_customer', 'Customer', 'ap_customer', 'customer', 'Customers and their credit limits', 0, 0, '1', 2, 1, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000032', 'p_category', 'Category', 'ap_category', 'category', 'Customer categories', 0, 0, '1', 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000041', 'ps_category', 'Customer categories', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, object_id, page_name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000042', '5b1f0c2e7a9d4e01', 'p_customer', 1, 'customer', 'Customer', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000043', 'a5c0000000000041', 'p_category', 1, 'category', 'Category', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_attrib_id, control_name, control_html, control_attrib_type,
    control_bind_id, control_visible, control_seq, control_width, is_section, is_seq_control, read_only, is_search, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000051', 'a5c0000000000031', 'customer_name', 'customer_name', 'Name', 'TB', 'TX', NULL, 1, 1, '200', 0, 0, 0, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000052', 'a5c0000000000031', 'city', 'city', 'City', 'TB', 'TX', NULL, 1, 2, '150', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000053', 'a5c0000000000031', 'category', 'category', 'Category', 'DD', 'TX', 2, 1, 3, '150', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000054', 'a5c0000000000031', 'credit_limit', 'credit_limit', 'Credit limit', 'TB', 'NU', NULL, 1, 4, '100', 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000055', 'a5c0000000000032', 'category_name', 'category_name', 'Category', 'TB', 'TX', NULL, 1, 1, '200', 0, 0, 0, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_attrib_id, search_attrib_name, list_flag, search_seq, quick_search, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000061', '5b1f0c2e7a9d4e01', 'p_customer', 'customer_name', 'Name', 1, 1, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000062', '5b1f0c2e7a9d4e01', 'p_customer', 'city', 'City', 1, 2, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000063', '5b1f0c2e7a9d4e01', 'p_customer', 'category', 'Category', 1, 3, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000064', '5b1f0c2e7a9d4e01', 'p_customer', 'credit_limit', 'Credit limit', 1, 4, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000065', 'a5c0000000000041', 'p_category', 'category_name', 'Category', 1, 1, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Row action, next steps and related information (acr 36: pages of the bound tables and of
-- master/detail objects, shown on edit pages, and a link shown on every page)
INSERT INTO sy_actions (af_row_id, page_id, active, seq, name, description, target_url, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000071', 'a5c0000000000031', 1, 1, 'Categories', 'Open the customer categories', 'DisplayGrid.aspx?mn=103&pgs_id=ps_category', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_pg_steps (af_row_id, page_id, active, seq, type, caption, name, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000072', 'a5c0000000000031', 1, 1, 'page', 'Categories', 'a5c0000000000032', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000073', 'a5c0000000000031', 1, 2, 'text', 'Review credit limits every quarter', NULL, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_acr (af_row_id, acr_id, owner_id, created_by, created_at, modified_by, modified_at) VALUES ('a5c0000000000081', 36, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_acr_mem (af_row_id, acr_id, mem_id, mem_name, mem_value1, mem_value2, mem_value3, mem_seq, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000082', 'a5c0000000000081', 'bindpages', 'Pages of bound tables', NULL, NULL, 'true', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000083', 'a5c0000000000081', 'masterdetailpages', 'Master and detail pages', NULL, NULL, 'true', 2, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000084', 'a5c0000000000081', 'Customer categories', 'Categories of the customers', 'DisplayGrid.aspx?mn=103&pgs_id=ps_category', 'category', 'true', 3, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Menu of the categories, menu and object rights of both roles
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000091', 103, 100, 3, 'Customer categories', 'ps_category', NULL, '1', '1', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c0000000000092', 'e7029dafbe379f85', 103, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c0000000000093', 'c1e5a0b2d3f40e02', 103, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], [edit], [delete], [change_owner], owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('a5c00000000000a1', 'e7029dafbe379f85', 'customer', 1, 1, 1, 1, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c00000000000a2', 'c1e5a0b2d3f40e02', 'customer', 1, 0, 1, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c00000000000a3', 'e7029dafbe379f85', 'category', 1, 1, 1, 1, 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('a5c00000000000a4', 'c1e5a0b2d3f40e02', 'category', 1, 0, 0, 0, 0, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

-- Row-level data security (security.getRowLevelSecurityData): setting 9 names the kinds of data a
-- role may be limited to and the column that holds them; sy_rol_acc_dat gives a role its values.
-- The clerk's role sees the city Oslo only: in the customer list's quick search of cities, in the
-- customers' child grid of contacts (Harbor Tools has one contact in Oslo and one in Bergen, both
-- the clerk's) and in bound lists of customers (the contact form's "Referred by").
INSERT INTO sy_acr (af_row_id, acr_id, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2600000000000201', 9, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_acr_mem (af_row_id, acr_id, mem_id, mem_name, mem_value1, mem_seq, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2600000000000202', '2600000000000201', 'city', 'City', 'city', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_rol_acc_dat (af_row_id, role_id, data_id, type_of_data, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2600000000000203', 'c1e5a0b2d3f40e02', 'Oslo', 'city', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO ap_contact (af_row_id, contact_name, city, customer_id, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('2600000000000211', 'Olav Strand', 'Oslo', 'a5c0c05700000005', 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-05-01 09:00:00', 'c1e5a0b2d3f40e01', '2024-05-01 09:00:00'),
    ('2600000000000212', 'Berit Dahl', 'Bergen', 'a5c0c05700000005', 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-05-01 09:01:00', 'c1e5a0b2d3f40e01', '2024-05-01 09:01:00');
GO

-- Catalog of the company "acme" (db/seed_company.sql), loaded after db/*.sql: its login and its
-- own customers in place of the model's.
sp_addlogin 'acme', 'acme_123', 'acme_data'
GO
-- the company register is the master catalog's: no copy of its servers, users or menus here
DELETE FROM ngcompanyserver;
DELETE FROM ngcompanyuser;
DELETE FROM sy_rol_acc WHERE menu_id IN (115, 116);
DELETE FROM ap_customer;
INSERT INTO ap_customer (af_row_id, customer_name, city, category, credit_limit, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('cc0000000000a001', 'Acme Anvils', 'Tucson', 'a5c0ca7e00000002', 15000, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-03-01 09:00:00', 'e51e0327224a2eb9', '2024-03-01 09:00:00'),
    ('cc0000000000a002', 'Acme Rockets', 'Phoenix', 'a5c0ca7e00000001', 25000, 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e01', '2024-03-01 09:01:00', 'c1e5a0b2d3f40e01', '2024-03-01 09:01:00');
GO

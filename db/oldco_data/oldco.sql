-- Catalog of the company "oldco" (db/seed_company.sql) at version 3.0.1.6, loaded after db/*.sql:
-- its login, its own customers, and ap_customer without the column credit_limit, which the
-- upgrade scripts of 3.0.1.9 and 3.0.1.10 add and fill.
sp_addlogin 'oldco', 'oldco_123', 'oldco_data'
GO
-- the company register is the master catalog's: no copy of its servers, users or menus here
DELETE FROM ngcompanyserver;
DELETE FROM ngcompanyuser;
DELETE FROM sy_rol_acc WHERE menu_id IN (115, 116);
DELETE FROM ap_customer;
ALTER TABLE ap_customer DROP COLUMN credit_limit;
INSERT INTO ap_customer (af_row_id, customer_name, city, category, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('cc0000000000b001', 'Old Mill Bakery', 'York', 'a5c0ca7e00000001', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2023-05-01 09:00:00', 'e51e0327224a2eb9', '2023-05-01 09:00:00');
GO

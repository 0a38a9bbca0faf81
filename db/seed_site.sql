-- Rows for the site's sign-in, menu and navigation (loaded after seed.sql): menus (some nested,
-- "Customers" opening the page set ps_customer that later seeds fill), quick links with their
-- access, and a second user "clerk" with a non-administrator role that reaches fewer menus and
-- links. clerk signs in with the password Clerk#Pass1, stored as security.encrypt gives it.

-- The page set the menus open (its pages come with the list and form seeds)
INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name) VALUES ('5b1f0c2e7a9d4e01', 'ps_customer', 'Customers');

-- Menus: two roots without a page set (not selectable), their items below
INSERT INTO sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active) VALUES
    ('5b1f0c2e7a9d4e10', 100, NULL, 1, 'Sales', NULL, NULL, '1', '1', 1),
    ('5b1f0c2e7a9d4e11', 101, 100, 1, 'Customers', 'ps_customer', NULL, '1', '1', 1),
    ('5b1f0c2e7a9d4e12', 102, 100, 2, 'Start page', 'ps_customer', 'welcome.aspx', '2', '2', 1),
    ('5b1f0c2e7a9d4e13', 110, NULL, 2, 'Administration', NULL, NULL, '1', '1', 1),
    ('5b1f0c2e7a9d4e14', 111, 110, 1, 'Administrator start page', 'ps_customer', 'welcome.aspx', '2', '2', 1);

-- Second user, its role and membership
INSERT INTO sy_usr (af_row_id, user_id, password, first_name, last_name, theme, active, title,
    custodian_filter, time_zone, currency_id)
VALUES ('c1e5a0b2d3f40e01', 'clerk', 'TOKyKKg7RwlZkZFbmYlTCw==', 'Carla', 'Clerk', 'BlueTheme', 1,
    'Clerk', 'mr', 'UTC', 'USD');
INSERT INTO sy_rol (af_row_id, role_id) VALUES ('c1e5a0b2d3f40e02', 'clerk');
INSERT INTO sy_usr_rol (af_row_id, user_id, role_id) VALUES ('c1e5a0b2d3f40e03', 'c1e5a0b2d3f40e01', 'c1e5a0b2d3f40e02');

-- Menu rights: the administrator role reaches every menu, clerk the Sales menus only
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES
    ('5b1f0c2e7a9d4e20', 'e7029dafbe379f85', 100, 1),
    ('5b1f0c2e7a9d4e21', 'e7029dafbe379f85', 101, 1),
    ('5b1f0c2e7a9d4e22', 'e7029dafbe379f85', 102, 1),
    ('5b1f0c2e7a9d4e23', 'e7029dafbe379f85', 110, 1),
    ('5b1f0c2e7a9d4e24', 'e7029dafbe379f85', 111, 1),
    ('5b1f0c2e7a9d4e25', 'c1e5a0b2d3f40e02', 100, 1),
    ('5b1f0c2e7a9d4e26', 'c1e5a0b2d3f40e02', 101, 1),
    ('5b1f0c2e7a9d4e27', 'c1e5a0b2d3f40e02', 102, 1);

-- Quick links: a parent with its links (only parents with children are drawn)
INSERT INTO sy_quick_links (af_row_id, link_name, link, is_new_window, parent_link, link_sequence, logo, tooltip) VALUES
    ('5b1f0c2e7a9d4e30', 'Quick links', NULL, 0, NULL, 1, NULL, 'Quick links'),
    ('5b1f0c2e7a9d4e31', 'Home', 'welcome.aspx?id=default', 0, '5b1f0c2e7a9d4e30', 1, NULL, 'Home page'),
    ('5b1f0c2e7a9d4e32', 'Customer list', 'DisplayGrid.aspx?mn=101&pgs_id=ps_customer', 0, '5b1f0c2e7a9d4e30', 2, NULL, 'Customers');
INSERT INTO sy_quick_link_access (af_row_id, quick_link, is_accessible, role_id) VALUES
    ('5b1f0c2e7a9d4e40', '5b1f0c2e7a9d4e30', 1, 'e7029dafbe379f85'),
    ('5b1f0c2e7a9d4e41', '5b1f0c2e7a9d4e31', 1, 'e7029dafbe379f85'),
    ('5b1f0c2e7a9d4e42', '5b1f0c2e7a9d4e32', 1, 'e7029dafbe379f85'),
    ('5b1f0c2e7a9d4e43', '5b1f0c2e7a9d4e30', 1, 'c1e5a0b2d3f40e02'),
    ('5b1f0c2e7a9d4e44', '5b1f0c2e7a9d4e31', 1, 'c1e5a0b2d3f40e02');

-- Audit columns of the rows above
UPDATE sy_pgs SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_mnu SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_usr SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_rol SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_usr_rol SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_rol_acc SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_quick_links SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
UPDATE sy_quick_link_access SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00' WHERE owner_id IS NULL;
GO

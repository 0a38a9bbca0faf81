-- Base rows the code hard-codes: settings (sy_acr/sy_acr_mem), the administrator afadmin with its
-- role, the user (owner) bind, one time zone and the corporate currency.
-- afadmin signs in with the password Admin#Pass1, stored as security.encrypt gives it.

-- Administrator user, role and membership
INSERT INTO sy_usr (af_row_id, user_id, password, first_name, last_name, theme, active, title,
    custodian_filter, time_zone, currency_id)
VALUES ('e51e0327224a2eb9', 'afadmin', 'N5w7Za26AuG20ROGIu6vKg==', 'Administrator', '', 'LightBlueTheme', 1,
    'Administrator', 'ar', 'UTC', 'USD');
INSERT INTO sy_rol (af_row_id, role_id) VALUES ('e7029dafbe379f85', 'afadmin:accessrights');
INSERT INTO sy_usr_rol (af_row_id, user_id, role_id) VALUES ('7e163c97b589243d', 'e51e0327224a2eb9', 'e7029dafbe379f85');

-- The user (owner) bind
INSERT INTO sy_bnd (af_row_id, bind_id, bind_text, bind_value, bind_table, include_empty_value, is_security_applied)
VALUES ('f496930dfe0b690f', 1, 'user_id', 'af_row_id', 'sy_usr', 1, 1);

-- Time zone and currency
INSERT INTO sy_timezone (af_row_id, timezone_id, utc_offset) VALUES ('1e39ce303bb642ea', 'UTC', '+0.00');
INSERT INTO sy_currency (af_row_id, c_code, c_rate, c_iscorporate) VALUES ('485411da7402f2dd', 'USD', 1, 1);

-- Settings: 1 object data types, 3 database types (mem_name) and their control (mem_value1),
-- 6 records per page, 7 last accessed menus, 30 quick links; 101 password display,
-- 102 report filter operators, 103 default columns of new objects, 104 user display name.
INSERT INTO sy_acr (af_row_id, acr_id) VALUES
    ('7a80c42dee80764d', 1), ('9ef56654acd9b0b3', 3), ('b86d563254dfa7b4', 6), ('3b5c606e185ccf6a', 7),
    ('e081a555c4837597', 30), ('3414fd6d80c5ec64', 101), ('3123fa00e7b08e2b', 102),
    ('cee69885ce44589c', 103), ('14bcac1800dc5f15', 104);

INSERT INTO sy_acr_mem (af_row_id, acr_id, mem_id, mem_name, mem_value1, mem_value2, mem_seq) VALUES
    ('933be061d89d36c6', '7a80c42dee80764d', 'TX', 'Text', NULL, NULL, 1),
    ('0088c97527668ebe', '7a80c42dee80764d', 'NU', 'Number', NULL, NULL, 2),
    ('78b77a0f61d2b19e', '7a80c42dee80764d', 'DC', 'Decimal', NULL, NULL, 3),
    ('463d4ecb0f21b96a', '7a80c42dee80764d', 'FL', 'Float', NULL, NULL, 4),
    ('01c63f99935e6113', '7a80c42dee80764d', 'CU', 'Currency', NULL, NULL, 5),
    ('0a1f95f078f53cf4', '7a80c42dee80764d', 'DA', 'Date', NULL, NULL, 6),
    ('d2758889a61f70bd', '7a80c42dee80764d', 'DT', 'Date Time', NULL, NULL, 7),
    ('5092fe11ecf40392', '7a80c42dee80764d', 'BO', 'Boolean', NULL, NULL, 8),
    ('a00a078be388c63a', '7a80c42dee80764d', 'AN', 'Auto Number', NULL, NULL, 9),
    ('9c75f41663369260', '9ef56654acd9b0b3', 'TX', 'nvarchar', 'TB', NULL, 1),
    ('f4bbb120db54748b', '9ef56654acd9b0b3', 'NU', 'int', 'TB', NULL, 2),
    ('0338629d04e5d096', '9ef56654acd9b0b3', 'DC', 'decimal(18,4)', 'TB', NULL, 3),
    ('c01fd8c1c01b130c', '9ef56654acd9b0b3', 'FL', 'float', 'TB', NULL, 4),
    ('0b6a40241404792d', '9ef56654acd9b0b3', 'CU', 'decimal(18,4)', 'TB', NULL, 5),
    ('e4a4abfbd33cf430', '9ef56654acd9b0b3', 'DA', 'datetime', 'DA', NULL, 6),
    ('5d7a86d852c9b49e', '9ef56654acd9b0b3', 'DT', 'datetime', 'DT', NULL, 7),
    ('0fb501097e97c0ad', '9ef56654acd9b0b3', 'BO', 'bit', 'CB', NULL, 8),
    ('01e843973ddec8f7', '9ef56654acd9b0b3', 'AN', 'int', 'AN', NULL, 9),
    ('86530df96a2214ef', 'b86d563254dfa7b4', '1', 'Records per page', '10', NULL, 1),
    ('c7427e5bd54b277f', '3b5c606e185ccf6a', '1', 'Last accessed menus', '5', NULL, 1),
    ('6343832990fe771d', 'e081a555c4837597', '1', 'Quick links', '5', NULL, 1),
    ('f84a123da0c21f70', '3414fd6d80c5ec64', 'ORG', 'Keep the original password', 'false', NULL, 1),
    ('7780902c8548473c', '3414fd6d80c5ec64', 'USR', 'Record owner sees the password', 'false', NULL, 2),
    ('ac0f60691c3d909a', '3414fd6d80c5ec64', 'ADM', 'Administrator sees the password', 'false', NULL, 3),
    ('5c077ae193c8df7c', '3123fa00e7b08e2b', 'EQ', 'Equal to', '=', NULL, 1),
    ('f5742cf8073d4d92', '3123fa00e7b08e2b', 'NEQ', 'Not equal to', '<>', NULL, 2),
    ('b50b97ac2c87b06f', '3123fa00e7b08e2b', 'GT', 'Greater than', '>', NULL, 3),
    ('213b2bc0245c0010', '3123fa00e7b08e2b', 'GTE', 'Greater than or equal to', '>=', NULL, 4),
    ('99621ee1c8bd8be3', '3123fa00e7b08e2b', 'LT', 'Less than', '<', NULL, 5),
    ('22f6ff9bd7c3bd8c', '3123fa00e7b08e2b', 'LTE', 'Less than or equal to', '<=', NULL, 6),
    ('c2602d1ece10ae9e', '3123fa00e7b08e2b', 'LIKE', 'Like', 'like', NULL, 7),
    ('c72154c69c8c4d1a', '3123fa00e7b08e2b', 'NULL', 'Is empty', 'is null', NULL, 8),
    ('983f6b1383e5ce06', '3123fa00e7b08e2b', 'NNULL', 'Is not empty', 'is not null', NULL, 9),
    ('38c8e9e91366d94a', '3123fa00e7b08e2b', 'IN', 'In', 'in', NULL, 10),
    ('bde90ec18b3b254a', '3123fa00e7b08e2b', 'NIN', 'Not in', 'not in', NULL, 11),
    ('8137f74e0f68af8c', 'cee69885ce44589c', 'owner_id', 'Owner', 'Text', '16', 1),
    ('5ac2c75f0ef3dc0e', 'cee69885ce44589c', 'created_by', 'Created by', 'Text', '16', 2),
    ('586fa580d31bbc75', 'cee69885ce44589c', 'created_at', 'Created at', 'Date Time', NULL, 3),
    ('0dccbb5d3e2f202d', 'cee69885ce44589c', 'modified_by', 'Modified by', 'Text', '16', 4),
    ('b35b0065ad1aac8b', 'cee69885ce44589c', 'modified_at', 'Modified at', 'Date Time', NULL, 5),
    ('30583eb791cb7d5b', '14bcac1800dc5f15', 'user_id', 'User display name', NULL, NULL, 1);

-- Audit columns of the rows above
UPDATE sy_usr SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_rol SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_usr_rol SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_bnd SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_timezone SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_currency SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_acr SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
UPDATE sy_acr_mem SET owner_id = 'e51e0327224a2eb9', created_by = 'e51e0327224a2eb9', modified_by = 'e51e0327224a2eb9',
    created_at = '2024-01-01 00:00:00', modified_at = '2024-01-01 00:00:00';
GO

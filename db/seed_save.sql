-- Rows for what a save on the contact form (object "contact" of seed_form.sql) sets going:
-- record limits, the workflow that routes a saved contact and the audit trail.
-- Limits: nobody may keep more than 2 contacts in the city Capeville; the user "trainee"
-- (administrator role, password Clerk#Pass1) may save a contact only while the list holds at
-- most one (a limit without a condition counts every row of the table).
-- Workflow: a contact with a budget over 1000 saved by a user titled "Planner" goes to the user
-- clerk and to the first "Administrator" up the planner's reporting line (planner reports to afadmin).
-- Audit: adds, changes and deletes of contacts are logged with every field's value.

-- User "trainee", reporting to planner; planner reports to afadmin
INSERT INTO sy_usr (af_row_id, user_id, password, first_name, last_name, theme, active, title, reporting_to,
    custodian_filter, time_zone, currency_id, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('5a7e000000000101', 'trainee', 'TOKyKKg7RwlZkZFbmYlTCw==', 'Tina', 'Trainee', 'BlueTheme', 1, 'Trainee',
    'f07a000000001201', 'ar', 'UTC', 'USD', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00',
    'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_usr_rol (af_row_id, user_id, role_id, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('5a7e000000000102', '5a7e000000000101', 'e7029dafbe379f85', 'e51e0327224a2eb9', 'e51e0327224a2eb9',
    '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
UPDATE sy_usr SET reporting_to = 'e51e0327224a2eb9' WHERE af_row_id = 'f07a000000001201';

-- Record limits on the contact object
INSERT INTO sy_limitations (af_row_id, object_id, user_id, role_id, type, number_to_restrict, override_message,
    condition, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('5a7e000000000201', 'f07a000000000001', NULL, NULL, '1', 2, 'No more than 2 contacts may be kept in Capeville.',
        'city = ''Capeville''', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('5a7e000000000202', 'f07a000000000001', '5a7e000000000101', NULL, '1', 1, 'Trainees may not save contacts once the list holds more than one.',
        NULL, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Workflow: on create or update (RCU) of a contact whose budget is over 1000, the planner's
-- record goes to clerk (target "user": target_title holds the user's row id) and to the
-- Administrator found up the reporting line (target "title"; skip_title walks past other titles)
INSERT INTO sy_workflow_ruleset (af_row_id, event, object_id, based_on, apply_for_childs, skip_title,
    owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('5a7e000000000301', 'RCU', 'f07a000000000001', 'title', 0, 'true',
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_workflow_triggers (af_row_id, ruleset_id, sequence, field, operator, value, and_or,
    owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('5a7e000000000302', '5a7e000000000301', 1, 'budget', '> %C%', '1000', NULL,
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_workflow_rules (af_row_id, rule_id, ruleset, source_title, target_title, sequence, target,
    owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('5a7e000000000311', 'contact_to_clerk', '5a7e000000000301', 'Planner', 'c1e5a0b2d3f40e01', 0, 'user',
        'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('5a7e000000000312', 'contact_to_manager', '5a7e000000000301', 'Planner', 'Administrator', 0, 'title',
        'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Setting: a submitter may not be the one who approves (the work item moves to the next rule)
INSERT INTO sy_acr_mem (af_row_id, acr_id, mem_id, mem_name, mem_value1, mem_value2, mem_seq,
    owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('ed7b9ed9e0398d20', '14bcac1800dc5f15', 'WFSA', 'Workflow: submitter may approve', 'false', NULL, 2,
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');

-- Audit trail of contacts: insert, update and delete, with all field values
INSERT INTO sy_audit_settings (af_row_id, object_id, [INSERT], [UPDATE], [DELETE], log_all_values,
    owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('5a7e000000000401', 'contact', 1, 1, 1, 1,
    'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

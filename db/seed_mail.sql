-- Mail: the SMTP server that scripts/start-site.sh starts on 127.0.0.1:2525 (Debian's python3-aiosmtpd,
-- storing what it receives in the Maildir .data/mail) as the server-level row (email_server_settings,
-- password plain) and the company-level row (sy_email_server_settings, password as security.encrypt
-- gives it); the settings that open e-mail links in ComposeEmail.aspx (62b95ed0102fc1cb) and that
-- choose the company-level row (1d2e972deaa0b88e, off). The contact object of seed_form.sql has its
-- e-mail field already.
INSERT INTO email_server_settings (af_row_id, active, sequence, name, port, username, password, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('e3a1000000000001', 1, 1, '127.0.0.1', 2525, 'mailer', 'Mail#Pass1', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_email_server_settings (af_row_id, active, sequence, name, port, username, password, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('e3a1000000000002', 1, 1, '127.0.0.1', 2525, 'mailer', 'olcuk0mHd5Z+QthMZYy+fw==', 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_acr (af_row_id, acr_id, owner_id, created_by, created_at, modified_by, modified_at)
VALUES ('e3a1000000000003', 110, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
INSERT INTO sy_acr_mem (af_row_id, acr_id, mem_id, mem_name, mem_value1, mem_seq, owner_id, created_by, created_at, modified_by, modified_at) VALUES
    ('62b95ed0102fc1cb', 'e3a1000000000003', 'COMPOSE', 'E-mail links open the compose page', 'true', 1, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00'),
    ('1d2e972deaa0b88e', 'e3a1000000000003', 'COMPANY', 'Company-level mail server settings', 'false', 2, 'e51e0327224a2eb9', 'e51e0327224a2eb9', '2024-01-01 00:00:00', 'e51e0327224a2eb9', '2024-01-01 00:00:00');
GO

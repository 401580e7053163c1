-- The previous version's database for a device run: sqlite3 DATA/immunisation.db < old-database.sql
-- Two children (dob in Java epoch milliseconds), one completed checkpoint, one with an appointment.
CREATE TABLE schedule_table(id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, dob INTEGER, aboriginal INTEGER, postcode INTEGER, doc_name TEXT, doc_phone_number TEXT);
CREATE TABLE immunisation_table_new(id INTEGER PRIMARY KEY AUTOINCREMENT, immunisation_id INTEGER, name TEXT, label TEXT, days_since_birth INTEGER, months_since_birth INTEGER, leniency_days INTEGER, leniency_months INTEGER, about_information TEXT, vacc_json TEXT, prev_against_info TEXT, completed INTEGER, completed_date TEXT, doc_appt INTEGER, doc_appt_date TEXT, notes TEXT);
INSERT INTO schedule_table VALUES (1, 'Mia', strftime('%s', date('now', 'localtime', '-2 months'), 'utc') * 1000, 1, 2000, 'Dr Lee', '0290001111');
INSERT INTO schedule_table VALUES (2, 'Tom', strftime('%s', date('now', 'localtime', '-10 days'), 'utc') * 1000, 0, 2150, '', '');
INSERT INTO immunisation_table_new VALUES (1, 1, '6 weeks', '6 weeks', 42, 0, 14, 0, '<p>Six-in-one</p>', '', 'Whooping cough', 1, strftime('%d/%m/%Y', 'now', 'localtime', '-18 days'), 0, '', 'no fever');
INSERT INTO immunisation_table_new VALUES (2, 1, '4 months', '4 months', 0, 4, 14, 0, '<p>Six-in-one</p>', '', 'Whooping cough', 0, '', 1, strftime('%d/%m/%Y 09:30', 'now', 'localtime', '+30 days'), '');
INSERT INTO immunisation_table_new VALUES (3, 2, '6 weeks', '6 weeks', 42, 0, 14, 0, '<p>Six-in-one</p>', '', 'Whooping cough', 0, '', 0, '', '');

-- Database objects that src/RM/OracleCommandEx.cs calls, for the PostgreSQL database behind the
-- Oracle stand-in (stubs/Oracle.DataAccess): table RM_RCBPARAM with its LOGGING_ORACALL row (1
-- logs each Oracle call), the audit of commands that an administrator runs as another user and
-- the log of Oracle calls, each written by its procedure. It can be loaded again over itself.
CREATE TABLE IF NOT EXISTS rm_rcbparam (
    code   varchar(50) PRIMARY KEY,
    ivalue integer
);
INSERT INTO rm_rcbparam (code, ivalue) VALUES ('LOGGING_ORACALL', 0) ON CONFLICT (code) DO NOTHING;

CREATE TABLE IF NOT EXISTS rm_executed_command (
    id                  serial PRIMARY KEY,
    id_administrator    integer,
    id_new_identity     integer,
    command_description text,
    id_user             integer,
    user_name           varchar(100)
);

CREATE TABLE IF NOT EXISTS rm_log_oracall (
    id          serial PRIMARY KEY,
    command     text,
    params      text,
    begin_time  timestamp,
    end_time    timestamp,
    duration    bigint,
    caller_url  varchar(2000),
    caller_ip   varchar(100),
    caller      varchar(100),
    caller_id   integer,
    user_name   varchar(100),
    logged_at   timestamp,
    identifier  varchar(100),
    id_log_app  bigint
);

CREATE SCHEMA IF NOT EXISTS rm_user_pkg;
CREATE OR REPLACE PROCEDURE rm_user_pkg.SaveExecutedCommand(aIdAdministrator integer, aIdNewIdentity integer,
    aCommandDescription text, aIdUser integer, aUser varchar)
LANGUAGE sql AS $$
    INSERT INTO rm_executed_command (id_administrator, id_new_identity, command_description, id_user, user_name)
    VALUES (aIdAdministrator, aIdNewIdentity, aCommandDescription, aIdUser, aUser);
$$;

CREATE SCHEMA IF NOT EXISTS rm_log_pkg;
CREATE OR REPLACE PROCEDURE rm_log_pkg.SaveLogOraCall(aCommand text, aParams text, aBegin timestamp, aEnd timestamp,
    aDuration bigint, aCallerUrl varchar, aCallerIp varchar, aCaller varchar, aCallerId integer, aUser varchar,
    aNow timestamp, aIdentifier varchar, aIdLogApp bigint)
LANGUAGE sql AS $$
    INSERT INTO rm_log_oracall (command, params, begin_time, end_time, duration, caller_url, caller_ip, caller,
        caller_id, user_name, logged_at, identifier, id_log_app)
    VALUES (aCommand, aParams, aBegin, aEnd, aDuration, aCallerUrl, aCallerIp, aCaller, aCallerId, aUser, aNow,
        aIdentifier, aIdLogApp);
$$;

-- The server side of the database users on PostgreSQL (DatabaseRepository.CreateUser/DeleteUser):
-- run in the database by a role with CREATEROLE, the licensee's administrator "<LICENSEE>_<name>".
CREATE TABLE IF NOT EXISTS user_log (user_name text NOT NULL, action text NOT NULL, version text, logged_by text NOT NULL DEFAULT session_user, logged_at timestamptz NOT NULL DEFAULT now());

-- Creates the login role user_name (licensee prefix included) with its password.
CREATE OR REPLACE FUNCTION create_user_log(user_name text, user_password text, version text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE format('CREATE ROLE %I LOGIN PASSWORD %L', user_name, user_password);
    INSERT INTO user_log (user_name, action, version) VALUES (user_name, 'create', version);
END $$;

-- Drops the login role of user_name (without prefix) of the caller's licensee, the part of the
-- caller's name before the first "_"; false when there is no such role.
CREATE OR REPLACE FUNCTION delete_user_log(user_name text, version text) RETURNS boolean LANGUAGE plpgsql AS $$
DECLARE
    role_name text := split_part(session_user, '_', 1) || '_' || user_name;
BEGIN
    IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = role_name) THEN
        RETURN false;
    END IF;
    EXECUTE format('DROP ROLE %I', role_name);
    INSERT INTO user_log (user_name, action, version) VALUES (role_name, 'delete', version);
    RETURN true;
END $$;

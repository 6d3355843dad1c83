-- 010 DatabaseRepository.GetDatabaseVersion (read from the entry assembly, the master's exe), on a company database:
-- the version the deploy recorded on the database's [Deploy] schema (extended property Version), read as System.Version; no row when none.
select cast(value as nvarchar(128)) as Version
from sys.extended_properties
where class = 3 and major_id = schema_id(N'Deploy') and name = N'Version'

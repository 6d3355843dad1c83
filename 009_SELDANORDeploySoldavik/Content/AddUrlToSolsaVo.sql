-- DeployEngine.Start, on the SolsaVo database beside the admin database: registers this master's REST service URL
-- (the placeholder below is replaced by the code before the script runs) as the NetService setting of dbo.APP_SETARI.
if exists (select * from dbo.APP_SETARI where APS_NUME = 'NetService')
    update dbo.APP_SETARI set APS_VALOARE = '[SERVICEURL]' where APS_NUME = 'NetService'
else
    insert into dbo.APP_SETARI (APS_NUME, APS_VALOARE) values ('NetService', '[SERVICEURL]')

-- DatabaseManager.GetUsersToKeep, on each company database: its active personnel as AdminUser (PRS_EMAIL, PRS_GUID, PRS_NAME).
select
    p.PRS_EMAIL,
    p.PRS_GUID,
    p.PRS_NUME + ' ' + p.PRS_PRENUME as PRS_NAME
from [dbo].[PERSONAL] p
where p.PRS_ACTIV = 1

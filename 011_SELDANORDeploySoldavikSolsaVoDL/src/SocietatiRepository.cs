/*
 * Reads through the inherited lazy context and projects rows into Company and AdminUser objects,
 * running one query per call.
 */
namespace SELDANOR.Deploy.Soldavik.SolsaVo.DL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SELDANOR.Platform.Entities.Deployment;

    public class SocietatiRepository : BasicRepository
    {
        public SocietatiRepository(string connectionString) : base(connectionString)
        {

        }

        public List<Company> GetCompanies()
        {
            // Sorts after projection. Since Name holds SCT_COD, the list ends up ordered by code.
            return DataContext.SOCIETATIs.Select(el =>
                new Company()
                {
                    Name = el.SCT_COD,
                    Code = el.SCT_COD
                }).OrderBy(el => el.Name).ToList();
        }

        public List<AdminUser> GetUsers(string sct_cod, List<string> sqlLogins)
        {
            // Keeps users linked to the given SCT_COD whose login is in sqlLogins. A null name or
            // email falls back to the login. Each result gets a new Guid, so ids differ between
            // calls.
            return DataContext.USERI.Where(el => el.SOCIETATI.Any(s => s.SCT_COD == sct_cod) && sqlLogins.Any(lo => lo == el.USR_LOGIN)).Select(el =>
                        new AdminUser()
                        {
                            Id = Guid.NewGuid(),
                            Name = (el.USR_NUME ?? el.USR_LOGIN),
                            Email = (el.USR_EMAIL ?? el.USR_LOGIN),
                            Login = el.USR_LOGIN
                        }).ToList();
        }
    }
}

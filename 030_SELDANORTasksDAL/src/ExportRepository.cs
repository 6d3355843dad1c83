/*
 * Reads a company's API settings through a stored procedure over plain ADO.NET and copies the
 * first returned row into a PmApiCallModel. The connection string is supplied at construction.
 * Each call opens and disposes its own connection.
 */
using System;
using System.Data.SqlClient;

namespace SELDANOR.Tasks.DAL
{
    public class ExportRepository
    {
        public ExportRepository(string connectionString)
        {
            ConnectionString = connectionString;
        }
        string ConnectionString
        {
            get;set;
        }
        public SELDANOR.Tasks.Model.Entities.PmApiCallModel GetPmApiCall(Guid companyId)
        {
            SELDANOR.Tasks.Model.Entities.PmApiCallModel result = new Model.Entities.PmApiCallModel();
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                // A newly created connection is closed, so this branch opens it.
                if (con.State != System.Data.ConnectionState.Open)
                {
                    con.Open();
                }
                SqlCommand cmd = con.CreateCommand();
                cmd.CommandText = "[HRP.Admin].dbo.[Tasks.GetPMApiUrl]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@companyId", companyId));
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row is read. If no row comes back, the model is returned
                    // exactly as its constructor left it.
                    if (reader.Read())
                    {
                        // A DBNull value turns into an empty string through ToString, not null.
                        result.ApiKey = reader["ApiKey"].ToString();
                        result.SecretKey = reader["SecretKey"].ToString();
                        result.WebServiceSecurityURL = reader["WebServiceSecurityUrl"].ToString();
                        result.RunViewURL = reader["PmApiUrl"].ToString();
                    }
                }
            }
            return result;
        }
    }
}

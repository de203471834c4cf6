/*
 * Records one login entry (program name, version, license company and number, address, notice) as
 * a row in a SQL table, on a background thread. WriteLogInformation starts a BackgroundWorker
 * whose work builds a parameterized INSERT, resolves the address and passes both to
 * WriteToDatabaseString. That method gets a connection from OpenConnectionLicence and runs the
 * command. Exceptions are caught and discarded at each level, so the caller never sees a result or
 * an error.
 */
using System;
using ZallaFen.Encryption;
using System.Data;
using ZallaFen.DBConnection;
using ZallaFen;
using System.ComponentModel;

namespace EvveTia
{
    public class AzureDB
    {
        /// <summary>
        /// Builds the connection string by decrypting a fixed encrypted value with SDEncryption on
        /// every call.
        /// </summary>
        private static string DBConnectString()
        {
            SDEncryption oDEncry = new SDEncryption();
            string sConnect = oDEncry.Decrypt("QzAkUyswe4yJBDFXsHQoqkOnvO0lTIgE+3jyGBAmAERE7T8H8UrE4okkgEkaU7nFvLgM2zRVYU637phZ3rUVXp5bXZXFWuSMDIohfqAk7Do=");
            return sConnect;
        }

        /// <summary>
        /// Returns true only if the command ran without throwing, and false when no connection was
        /// obtained or any step threw.
        /// </summary>
        private static bool WriteToDatabaseString(string sSql, params object[] oValues)
        {
            bool bRes = false;

            try
            {
                IDbConnection oConn;
                oConn = OpenConnectionLicence();

                if (oConn != null)
                {
                    IDbCommand oCmd = oConn.CreateCommand();
                    oCmd.CommandTimeout = 30;
                    oCmd.CommandText = sSql;
                    for (int i = 0; i < oValues.Length; i++)
                    {
                        IDbDataParameter oParam = oCmd.CreateParameter();
                        // Values bind by position, so index 4 becomes @p4, which
                        // PrepareSqlStatement places in the IPAdress column; a null value is sent
                        // as DBNull.
                        oParam.ParameterName = "@p" + i;
                        oParam.Value = oValues[i] ?? DBNull.Value;
                        oCmd.Parameters.Add(oParam);
                    }
                    oCmd.ExecuteNonQuery();
                    bRes = true;
                }
            }
            catch (Exception)
            {
            }
            return bRes;
        }

        /// <summary>
        /// Returns null when RoutinesWin32.ConnectionExists reports false or any step throws, so
        /// callers must check for null.
        /// </summary>
        private static IDbConnection OpenConnectionLicence()
        {
            IDbConnection oConnMssql = null;

            try
            {
                if (RoutinesWin32.ConnectionExists())
                {
                    string sConnect = DBConnectString();

                    oConnMssql = SDDBConnection.GetConnection(sConnect, SDDBConnection.DBConnectionType.SQL);
                    // open conn
                    SDDBConnection.EnsureOpen(oConnMssql);
                    // Makes a second open attempt if the first one left the connection closed.
                    if (oConnMssql.State == ConnectionState.Closed)
                        SDDBConnection.EnsureOpen(oConnMssql);
                }
            }
            catch (Exception)
            {
            }

            return oConnMssql;
        }


        /// <summary>
        /// Falls back in order from the given value to the external address to the machine name;
        /// for example, a null argument with an empty external address yields the machine name.
        /// </summary>
        private static string IPAdressInfo(string sDefault)
        {
            string sIPAdress = sDefault;

            if (string.IsNullOrEmpty(sIPAdress))
                sIPAdress = RoutinesWin32.IPAddressExternal;

            if (string.IsNullOrEmpty(sIPAdress))
                sIPAdress = Environment.MachineName;

            return sIPAdress;
        }

        private static string PrepareSqlStatement()
        {
            string sSqlString = "INSERT INTO tblLoginInformation (ProgrammName, ProgrammVersion, "+
                "LicenseCompanyName, LicenseNumber, IPAdress, Notice) VALUES (";
            sSqlString += "@p0, ";
            sSqlString += "@p1, ";
            sSqlString += "@p2, ";
            sSqlString += "@p3, ";
            sSqlString += "@p4, ";
            sSqlString += "@p5)";
            return sSqlString;
        }

        /// <summary>
        /// Returns at once and reports no outcome, because the row is written later on the worker
        /// thread, where IPAdressInfo also runs.
        /// </summary>
        public static void WriteLogInformation(string ProgrammName, string ProgrammVersion,
                string LicenseCompanyName, string LicenseNumber, string IPAdress, string Notice)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = false;
            worker.DoWork += (sender, eargs) =>
           {
               WriteToDatabaseString(PrepareSqlStatement(), ProgrammName, ProgrammVersion,
                       LicenseCompanyName, LicenseNumber, IPAdressInfo(IPAdress), Notice);
           };
            worker.RunWorkerAsync();
        }
    }
}

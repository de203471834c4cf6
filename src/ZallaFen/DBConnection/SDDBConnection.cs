using System;
using System.Data;
using System.Data.SqlClient;

namespace ZallaFen.DBConnection
{
	/// <summary>
	/// Creates and opens database connections of the framework's providers.
	/// </summary>
	public static class SDDBConnection
	{
		/// <summary>
		/// Kind of database behind a connection string.
		/// </summary>
		public enum DBConnectionType
		{
			/// <summary>Microsoft SQL Server (System.Data.SqlClient).</summary>
			SQL
		}

		/// <summary>
		/// A new, closed connection for the connection string.
		/// </summary>
		public static IDbConnection GetConnection(string connectString, DBConnectionType connectionType)
		{
			switch (connectionType)
			{
				case DBConnectionType.SQL:
					return new SqlConnection(connectString);
				default:
					throw new ArgumentOutOfRangeException("connectionType", connectionType, "Unbekannter Verbindungstyp.");
			}
		}

		/// <summary>
		/// Opens the connection if it is closed (a broken one is closed and opened again).
		/// </summary>
		public static void EnsureOpen(IDbConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			if (connection.State == ConnectionState.Broken)
			{
				connection.Close();
			}

			if (connection.State == ConnectionState.Closed)
			{
				connection.Open();
			}
		}
	}
}

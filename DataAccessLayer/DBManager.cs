/*
 * Wraps one MySQL connection and one parameter array for running commands. Callers open the
 * connection, size the array with CreateParameters, fill each slot with AddParameters, and then
 * call ExecuteDataSet or ExecuteScalar. Both of those build their command through CreateCommand
 * from the same connection and array. Close and Dispose act on that same connection.
 */
using System;
using System.Data;
using MySqlConnector;

namespace DataAccessLayer
{
    public class DBManager
    {
        string connectionString;
        MySqlConnection connection = null;
        MySqlParameter[] parameters = null;

        public DBManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void Open()
        {
            connection = new MySqlConnection(connectionString);
            connection.Open();
        }

        public void CreateParameters(int count)
        {
            parameters = new MySqlParameter[count];
        }

        public void AddParameters(int index, string name, object value, string direction, int size)
        {
            parameters[index] = new MySqlParameter(name, value);
            // The direction string must exactly match a ParameterDirection member name, such as
            // "Input" or "Output", or Enum.Parse throws.
            parameters[index].Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), direction);
            parameters[index].Size = size;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            DataSet ds = new DataSet();
            MySqlDataAdapter da = new MySqlDataAdapter(CreateCommand(commandType, commandText));
            da.Fill(ds);
            da.Dispose();
            return ds;
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            return CreateCommand(commandType, commandText).ExecuteScalar();
        }

        MySqlCommand CreateCommand(CommandType commandType, string commandText)
        {
            MySqlCommand cmd = new MySqlCommand(commandText, connection);
            cmd.CommandType = commandType;
            // Every command reuses the same parameter array, so parameters set for one call stay
            // attached to later calls until CreateParameters replaces the array.
            cmd.Parameters.AddRange(parameters);
            return cmd;
        }

        public void Close()
        {
            connection.Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}

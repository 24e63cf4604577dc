/*
 * Reads ASTA tariff data straight from its MySQL database over one connection held in conn.
 * Callers must call Connect first, run queries, then call Disconnect, which disposes the
 * connection, so each batch needs a fresh Connect. GetProductAll lists all enabled tariff names.
 * GetCurentTarif looks up a machine's state row and delegates to one of the private lookups for
 * packet, open or block tariffs. The queries execute synchronously, and the returned Tasks only
 * wrap finished results.
 */
using MySql.Data.MySqlClient;
using MyLog;
using BraviBex.Model;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;
using BraviBex.ViewModels;

namespace BraviBex.API
{
    class MySqlExchange
    {
        /// <summary>
        /// Shared by every query method. It is null until Connect runs and unusable after
        /// Disconnect.
        /// </summary>
        MySqlConnection conn;

        /////////////////////////////////////////////////////////////////////
        //Процедура получения строки подключения
        /////////////////////////////////////////////////////////////////////
        private async Task<string> GetConnectionString(string ShellIpAddress, string ShellLogin, string ShellPassword,
            string ShellDBName)
        {
            // SSL is turned off and the character set is fixed to cp1251 for text read from this
            // database.
            var DB_Config = new MySqlConnectionStringBuilder
            {
                Server = ShellIpAddress,
                UserID = ShellLogin,
                Password = ShellPassword,
                Database = ShellDBName,
                SslMode = MySqlSslMode.None,
                CharacterSet = "cp1251"
            };
            return await Task.FromResult(DB_Config.ToString());
        }
        /////////////////////////////////////////////////////////////////////
        //Функция подключения к базе mysql
        /////////////////////////////////////////////////////////////////////
        public async Task Connect(string ShellIpAddress, string ShellLogin, string ShellPassword,
            string ShellDBName)
        {
            // On a MySqlException it logs, shows a blocking message box, then rethrows, so callers
            // still see the failure.
            try
            {
                conn = new MySqlConnection();
                conn.ConnectionString = await GetConnectionString(ShellIpAddress, ShellLogin, ShellPassword, ShellDBName);
                conn.Open();
            }
            catch (MySqlException ex)
            {
                await AddLog.InsertAsync("Connect error:" + ex.Message);
                MessageBox.Show(ex.Message);
                throw;
            }
        }
        /////////////////////////////////////////////////////////////////////
        //Процедура отключения от MYSQL
        /////////////////////////////////////////////////////////////////////
        public async Task Disconnect()
        {
            conn.Close();
            conn.Dispose();
            await Task.CompletedTask;
        }

        public async Task<List<TarifViewModel>> GetProductAll()
        {
            List<TarifViewModel> tarifs = new List<TarifViewModel>();
            // UNION merges the three name sources and drops duplicates. The sources are open
            // price-list names whose track category belongs to an enabled open list, the same for
            // block lists, and enabled packets.
            string query = "SELECT PriceName FROM price_list_open_res where idRES IN(SELECT PriceListResID FROM price_list_open_date_time_tracks where Category IN" +
                "(SELECT DateTimeTrackID FROM price_list_open_main where Enable = 1))" +
                " union " +
                "SELECT PriceName FROM price_list_block_res where " +
                " idRES IN(SELECT PriceListResID FROM price_list_block_date_time_tracks where Category IN" +
                " (SELECT DateTimeTrackID FROM price_list_block_main where Enable = 1))" +
                " union " +
                "SELECT PacketName FROM price_list_packet where Enable = 1";
            using (MySqlCommand cmd = new MySqlCommand(query, conn))
            {
                MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    tarifs.Add(new TarifViewModel(reader.GetString(0),"",false));
                }
                reader.Close();
            }
            return await Task.FromResult(tarifs);
        }


        /// <summary>
        /// Returns at most one tariff name for the machine, or an empty list when all three ids are
        /// zero.
        /// </summary>
        public async Task<List<string>> GetCurentTarif(string mac)
        {
            List<string> output = new List<string> { };

            // Only dashes are removed from the stored MAC here, so a stored value with colons will
            // not match a plain hex mac.
            string sql = "SELECT PacketsTimeID, PriceListID, BlockTimeID  FROM asta.compstate where REPLACE(mac, '-', '') = @mac;";
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("mac", mac);
            MySqlDataReader reader = cmd.ExecuteReader();
            int PacketsTimeID = 0;
            int PriceListID = 0;
            int BlockTimeID = 0;

            // If several rows match, the last row's values win. A NULL column gives an empty
            // string, which fails to parse and stays 0.
            while (reader.Read())
            {
                int.TryParse(reader["PacketsTimeID"].ToString(), out PacketsTimeID);
                int.TryParse(reader["PriceListID"].ToString(), out PriceListID);
                int.TryParse(reader["BlockTimeID"].ToString(), out BlockTimeID);
            }
            // The reader must close before the nested lookups below run commands on the same
            // connection, because MySQL allows one open reader per connection.
            reader.Close();

            // Packet takes priority over open price list, which takes priority over block time.
            // With PacketsTimeID 0, PriceListID 7 and BlockTimeID 3, only the open tariff for 7 is
            // returned.
            if (PacketsTimeID > 0)
            {
                output.Add(await GetPacketTarif(PacketsTimeID));
            }
            else if (PriceListID > 0)
            {
                output.Add(await GetOpenTarif(PriceListID));
            }
            else if (BlockTimeID > 0)
            {
                output.Add(await GetBlockTarif(BlockTimeID));
            }
            return output;
        }

        /// <summary>
        /// Returns the last matching name, or an empty string when no row matches. GetBlockTarif
        /// and GetPacketTarif follow the same rule.
        /// </summary>
        private async Task<string> GetOpenTarif(int id)
        {
            string output = "";


            string sql = "SELECT PriceName FROM price_list_open_res where idRES IN (SELECT PriceListResID FROM price_list_open_date_time_tracks where Category IN (SELECT DateTimeTrackID FROM price_list_open_main where id = @id))";
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("id", id);

            MySqlDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                output = reader.GetString(0);
            }
            reader.Close();
            return await Task.FromResult(output);
        }

        private async Task<string> GetBlockTarif(int id)
        {
            string output = "";
            string sql = "SELECT PriceName FROM price_list_block_res where " +
                " idRES IN(SELECT PriceListResID FROM price_list_block_date_time_tracks where Category IN " +
                "(SELECT DateTimeTrackID FROM price_list_block_main where id = @id))";
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("id", id);

            MySqlDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                output = reader.GetString(0);
            }
            reader.Close();
            return await Task.FromResult(output);
        }

        private async Task<string> GetPacketTarif(int id)
        {
            string output = "";
            string sql = "SELECT PacketName FROM price_list_packet where id = @id";
            MySqlCommand cmdPacket = new MySqlCommand(sql, conn);
            cmdPacket.Parameters.AddWithValue("id", id);

            MySqlDataReader reader = cmdPacket.ExecuteReader();

            while (reader.Read())
            {
                output = reader.GetString(0);
            }
            reader.Close();
            return await Task.FromResult(output);
        }

    }
}

/*
 * Runs parameterised MySQL statements for the kiosk. It looks up and spends discount barcodes,
 * records menu and country usage, stores cash, offer, card and QR payments, polls whether a QR
 * payment is paid and saves the remaining paper count. Every public method builds its statement
 * with Command, which binds values as @p0, @p1 and so on, on a connection from Open; using blocks
 * close that connection when the call ends.
 */
using MySqlConnector;
using SelfUI.Models;
using System;
using System.Configuration;

namespace SelfUI.Handlers
{
    /// <summary>
    /// Reads and writes the kiosk's MariaDB database (src/Database/schema.sql). Each call opens its
    /// own connection; a database error propagates to the caller, which logs it.
    /// Menu types are stored as their MENU_TYPES int value.
    /// </summary>
    public static class DatabaseHandler
    {
        #region Barcodes

        [LogAspect]
        public static BarcodeModel CheckBarcode(int menuType, string barcode)
        {
            // Only active codes for this menu type match, and LIMIT 1 takes a single row if the
            // same code is stored twice.
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = Command(connection, "SELECT id, barcode, discount, is_active FROM barcodes WHERE menu_type = @p0 AND barcode = @p1 AND is_active > 0 LIMIT 1", menuType, barcode))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                // No matching active row gives null, which tells the caller the code is unknown or
                // spent for this menu.
                if (!reader.Read())
                    return null;
                // Columns are read by position, so the SELECT order must match these indexes; a
                // NULL barcode or number would throw in GetString or GetInt32.
                return new BarcodeModel
                {
                    Id = reader.GetInt32(0),
                    Barcode = reader.GetString(1),
                    Discount = reader.GetInt32(2),
                    IsActive = reader.GetInt32(3)
                };
            }
        }

        [LogAspect]
        public static void UseBarcode(int id)
        {
            // Sets is_active to 0 and stamps used_at, so later CheckBarcode lookups of this code
            // no longer match.
            Execute("UPDATE barcodes SET is_active = 0, used_at = NOW() WHERE id = @p0", id);
        }

        #endregion

        #region Usages

        [LogAspect]
        public static void AddMenuUsage(int deviceId, string menuName)
        {
            // Each call adds a new row with the database server's time; repeated calls are not
            // merged.
            Execute("INSERT INTO menu_usages (device_id, menu_name, created_at) VALUES (@p0, @p1, NOW())", deviceId, menuName);
        }

        [LogAspect]
        public static void AddCountryUsage(int deviceId, string countryCode)
        {
            Execute("INSERT INTO country_usages (device_id, country_code, created_at) VALUES (@p0, @p1, NOW())", deviceId, countryCode);
        }

        #endregion

        #region Payments

        [LogAspect]
        public static void AddCash(int deviceId, MenuModel menu, int amount)
        {
            // menu_type gets the enum's int value and menu_name the display name as it is now, so
            // renaming a menu leaves earlier rows under the old name.
            Execute("INSERT INTO cash_payments (device_id, menu_type, menu_name, amount, created_at) VALUES (@p0, @p1, @p2, @p3, NOW())", deviceId, (int)menu.Type, menu.Name, amount);
        }

        [LogAspect]
        public static void AddOffer(int deviceId, MenuModel menu, int amount)
        {
            // Same columns as a cash row, written to the offers table.
            Execute("INSERT INTO offers (device_id, menu_type, menu_name, amount, created_at) VALUES (@p0, @p1, @p2, @p3, NOW())", deviceId, (int)menu.Type, menu.Name, amount);
        }

        [LogAspect]
        public static void AddCreditCard(int deviceId, MenuModel menu, int amount, string card, string terminalId, string batchNo, string authorizationCode, string date, string time, string referenceNo, string merchantId, string acquirerId, string paymentType)
        {
            // The terminal fields, date and time included, are stored as the strings passed; the
            // fourteen values bind to @p0 through @p13 by position, so their order must follow the
            // column list.
            Execute("INSERT INTO card_payments (device_id, menu_type, menu_name, amount, card, terminal_id, batch_no, authorization_code, payment_date, payment_time, reference_no, merchant_id, acquirer_id, payment_type, created_at) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, NOW())",
                deviceId, (int)menu.Type, menu.Name, amount, card, terminalId, batchNo, authorizationCode, date, time, referenceNo, merchantId, acquirerId, paymentType);
        }

        [LogAspect]
        public static void AddQRLog(string paymentId, int deviceId, MenuModel menu, int amount)
        {
            // Rows start unpaid with is_paid 0, and CheckQR reads the flag back by payment_id.
            Execute("INSERT INTO qr_payments (payment_id, device_id, menu_type, menu_name, amount, is_paid, created_at) VALUES (@p0, @p1, @p2, @p3, @p4, 0, NOW())", paymentId, deviceId, (int)menu.Type, menu.Name, amount);
        }

        // The payment service marks the row paid; an unknown id answers false.
        [LogAspect]
        public static bool CheckQR(string paymentId)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = Command(connection, "SELECT is_paid FROM qr_payments WHERE payment_id = @p0", paymentId))
            {
                // ExecuteScalar returns the first column of the first row, or null when no row has
                // this id.
                object paid = command.ExecuteScalar();
                return paid != null && Convert.ToInt32(paid) > 0;
            }
        }

        #endregion

        #region Device

        [LogAspect]
        public static void UpdatePaper(DeviceModel device, int count)
        {
            // Overwrites the stored count with the value passed; it does not subtract from it.
            Execute("UPDATE devices SET remain_paper = @p0 WHERE id = @p1", count, device.Id);
        }

        #endregion

        #region Helpers

        private static MySqlConnection Open()
        {
            // Reads the SelfUI entry of the config file's connectionStrings on every call; if the
            // entry is missing, the indexer returns null and .ConnectionString throws.
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["SelfUI"].ConnectionString);
            // Returned already open, and the caller disposes it in its using block.
            connection.Open();
            return connection;
        }

        // Values become the parameters @p0, @p1, ... in order.
        private static MySqlCommand Command(MySqlConnection connection, string sql, params object[] values)
        {
            MySqlCommand command = new MySqlCommand(sql, connection);
            // Parameter names come from the position in values, so the SQL must use @p0 to @pN-1;
            // AddWithValue infers each type from the boxed value.
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command;
        }

        private static void Execute(string sql, params object[] values)
        {
            // The connection and command are disposed even when ExecuteNonQuery throws, and the
            // exception still reaches the caller.
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = Command(connection, sql, values))
                command.ExecuteNonQuery();
        }

        #endregion
    }
}

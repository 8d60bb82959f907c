/*
 * Checks DatabaseHandler against a live database. Each test seeds rows through Scalar with
 * GUID-derived values, calls the handler, and then reads the rows back with its own SQL. The
 * read-backs join several columns into one string with CONCAT_WS('|', ...), so a single
 * Assert.Equal checks a whole row, and SQL tests such as used_at IS NOT NULL appear in that string
 * as 1 or 0. Nothing is deleted afterwards, so the unique values are what keep tests and repeated
 * runs from matching each other's rows.
 */
using MySqlConnector;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using System;
using System.Configuration;
using Xunit;

namespace SelfUI.Tests
{
    // Runs against the MariaDB that .ci/run loads from src/Database/schema.sql. Each test makes its
    // own rows with unique values.
    public class DatabaseHandlerTests
    {
        private static object Scalar(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["SelfUI"].ConnectionString))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        private static string Unique() => Guid.NewGuid().ToString("N");

        /// <summary>
        /// The INSERT and SELECT LAST_INSERT_ID() run on the same connection, which is what lets
        /// the second statement see the new row's id. isActive is stored unchanged, so tests can
        /// use 0, 1 or 2.
        /// </summary>
        private static int AddBarcode(MENU_TYPES type, string code, int discount, int isActive) =>
            Convert.ToInt32(Scalar("INSERT INTO barcodes (menu_type, barcode, discount, is_active) VALUES (@p0, @p1, @p2, @p3); SELECT LAST_INSERT_ID();", (int)type, code, discount, isActive));

        [Fact]
        public void CheckBarcode_ValidCode_AnswersModelAndDiscount()
        {
            string code = Unique();
            // An is_active of 2 is still expected to be usable and to come back unchanged in the
            // model.
            int id = AddBarcode(MENU_TYPES.PHOTOROLL, code, 15, 2);

            BarcodeModel barcode = DatabaseHandler.CheckBarcode((int)MENU_TYPES.PHOTOROLL, code);

            Assert.NotNull(barcode);
            Assert.Equal(id, barcode.Id);
            Assert.Equal(code, barcode.Barcode);
            Assert.Equal(15, barcode.Discount);
            Assert.Equal(2, barcode.IsActive);
        }

        [Fact]
        public void CheckBarcode_UnknownOtherProductOrUsedUpCode_AnswersNull()
        {
            string other = Unique(), used = Unique();
            AddBarcode(MENU_TYPES.POLACARD, other, 100, 1);
            AddBarcode(MENU_TYPES.PHOTOROLL, used, 100, 0);

            // There are three ways to miss: a code that was never inserted, a code stored under
            // POLACARD but asked for as PHOTOROLL, and a PHOTOROLL code whose is_active is 0.
            Assert.Null(DatabaseHandler.CheckBarcode((int)MENU_TYPES.PHOTOROLL, Unique()));
            Assert.Null(DatabaseHandler.CheckBarcode((int)MENU_TYPES.PHOTOROLL, other));
            Assert.Null(DatabaseHandler.CheckBarcode((int)MENU_TYPES.PHOTOROLL, used));
        }

        [Fact]
        public void UseBarcode_UsesUpSingleUseCode()
        {
            string code = Unique();
            int id = AddBarcode(MENU_TYPES.MAGAZINE, code, 50, 1);

            DatabaseHandler.UseBarcode(id);

            Assert.Null(DatabaseHandler.CheckBarcode((int)MENU_TYPES.MAGAZINE, code));
            // Using a code is expected to set is_active to 0 and fill used_at, so the read-back
            // joins 0 with the 1 from used_at IS NOT NULL into "0|1".
            Assert.Equal("0|1", Scalar("SELECT CONCAT_WS('|', is_active, used_at IS NOT NULL) FROM barcodes WHERE id = @p0", id));
        }

        [Fact]
        public void AddCalls_WriteTheirRowsWithTheValuesGiven()
        {
            MenuModel menu = new MenuModel { Type = MENU_TYPES.MOMO, Name = Unique() };
            string country = Unique().Substring(0, 10), paymentId = Unique();
            // Appended to each read-back so that it also checks created_at was set within the last
            // minute; the condition joins in as 1 when it holds.
            const string recent = "created_at > NOW() - INTERVAL 1 MINUTE";

            DatabaseHandler.AddMenuUsage(1, menu.Name);
            DatabaseHandler.AddCountryUsage(1, country);
            DatabaseHandler.AddCash(1, menu, 50);
            DatabaseHandler.AddOffer(1, menu, 75);
            DatabaseHandler.AddCreditCard(1, menu, 120, "5555", "T1", "B2", "A3", "010125", "1230", "R4", "M5", "Q6", "SALE");
            DatabaseHandler.AddQRLog(paymentId, 1, menu, 90);

            Assert.Equal("1|1", Scalar($"SELECT CONCAT_WS('|', device_id, {recent}) FROM menu_usages WHERE menu_name = @p0", menu.Name));
            Assert.Equal("1|1", Scalar($"SELECT CONCAT_WS('|', device_id, {recent}) FROM country_usages WHERE country_code = @p0", country));
            // For example, device 1, MOMO stored as menu type 9, amount 50 and a fresh created_at
            // give "1|9|50|1".
            Assert.Equal("1|9|50|1", Scalar($"SELECT CONCAT_WS('|', device_id, menu_type, amount, {recent}) FROM cash_payments WHERE menu_name = @p0", menu.Name));
            Assert.Equal("1|9|75|1", Scalar($"SELECT CONCAT_WS('|', device_id, menu_type, amount, {recent}) FROM offers WHERE menu_name = @p0", menu.Name));
            Assert.Equal("1|9|120|5555|T1|B2|A3|010125|1230|R4|M5|Q6|SALE|1", Scalar("SELECT CONCAT_WS('|', device_id, menu_type, amount, card, terminal_id, batch_no, authorization_code, payment_date, payment_time, " +
                $"reference_no, merchant_id, acquirer_id, payment_type, {recent}) FROM card_payments WHERE menu_name = @p0", menu.Name));
            Assert.Equal($"1|9|{menu.Name}|90|0|1", Scalar($"SELECT CONCAT_WS('|', device_id, menu_type, menu_name, amount, is_paid, {recent}) FROM qr_payments WHERE payment_id = @p0", paymentId));
        }

        [Fact]
        public void CheckQR_AnswersTrueOnlyOnceTheRowIsPaid()
        {
            string paymentId = Unique();
            DatabaseHandler.AddQRLog(paymentId, 1, new MenuModel { Type = MENU_TYPES.PHOTOROLL, Name = "Photoroll" }, 100);

            Assert.False(DatabaseHandler.CheckQR(paymentId));
            // The row is marked paid directly in SQL; once is_paid is 1, CheckQR has to answer
            // true, while an id with no row answers false.
            Scalar("UPDATE qr_payments SET is_paid = 1 WHERE payment_id = @p0", paymentId);
            Assert.True(DatabaseHandler.CheckQR(paymentId));
            Assert.False(DatabaseHandler.CheckQR(Unique()));
        }

        [Fact]
        public void UpdatePaper_StoresTheCount()
        {
            int id = Convert.ToInt32(Scalar("INSERT INTO devices (name, remain_paper) VALUES (@p0, 700); SELECT LAST_INSERT_ID();", Unique()));

            // Only Id is set on the model, so UpdatePaper has to find the row by Id alone; the
            // seeded 700 turning into 123 shows that the write happened.
            DatabaseHandler.UpdatePaper(new DeviceModel { Id = id }, 123);

            Assert.Equal(123, Convert.ToInt32(Scalar("SELECT remain_paper FROM devices WHERE id = @p0", id)));
        }
    }
}

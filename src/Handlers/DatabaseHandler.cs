using SelfUI.Models;
using System;

namespace SelfUI.Handlers
{
    public static class DatabaseHandler
    {
        public static BarcodeModel CheckBarcode(int menuType, string barcode) => throw new NotImplementedException();
        public static void UseBarcode(int id) => throw new NotImplementedException();
        public static void AddMenuUsage(int deviceId, string menuName) => throw new NotImplementedException();
        public static void AddCountryUsage(int deviceId, string countryCode) => throw new NotImplementedException();
        public static void AddCash(int deviceId, MenuModel menu, int amount) => throw new NotImplementedException();
        public static void AddOffer(int deviceId, MenuModel menu, int amount) => throw new NotImplementedException();
        public static void AddCreditCard(int deviceId, MenuModel menu, int amount, string card, string terminalId, string batchNo, string authorizationCode, string date, string time, string referenceNo, string merchantId, string acquirerId, string paymentType) => throw new NotImplementedException();
        public static void AddQRLog(string paymentId, int deviceId, MenuModel menu, int amount) => throw new NotImplementedException();
        public static bool CheckQR(string paymentId) => throw new NotImplementedException();
        public static void UpdatePaper(DeviceModel device, int count) => throw new NotImplementedException();
    }
}

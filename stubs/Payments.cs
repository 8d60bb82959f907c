// Stand-ins for the payment devices and services of the device library (Manager.HuginHandlers,
// Manager.ValidatorHandlers, Manager.PaparaQRHandlers). They are stand-ins: no device or service
// is reached and no payment is ever taken.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QRCoder;

namespace Manager.HuginHandlers
{
    public class HuginPaymentResult : EventArgs
    {
        public string PayResult, Card, TerminalId, BatchNo, StanNo, AuthorizationCode, Date, Time, ReferanceNo, MerchantId, AcquirerId, PaymentType;
        public bool IsSuccess;
    }

    public class ExceptionModel : EventArgs
    {
        public Exception Exception { get; set; }
    }

    /// <summary>Card terminal stand-in: connects at once, waits for a card that never comes and
    /// answers the payment unpaid; a cancel or disconnect during the wait ends it with no answer.</summary>
    public static class HuginHandler
    {
        #region Properties
        public static bool IsConnected { get; private set; }

        public static event EventHandler Connected;
        public static event EventHandler EndOfDayCompleted;
        public static event EventHandler<HuginPaymentResult> PaymentCompleted;
        public static event EventHandler<ExceptionModel> ExceptionOccurred;

        private static readonly TimeSpan CardWait = TimeSpan.FromSeconds(15);
        private static CancellationTokenSource _cardWait;
        #endregion

        #region Methods
        public static void Connect()
        {
            IsConnected = true;
            Raise(() => Connected?.Invoke(null, EventArgs.Empty));
        }

        public static void Disconnect() => Cancel();

        public static void Cancel()
        {
            Interlocked.Exchange(ref _cardWait, null)?.Cancel();
            IsConnected = false;
        }

        public static void EndOfDay() => Raise(() => EndOfDayCompleted?.Invoke(null, EventArgs.Empty));

        public static void Payment(double amount)
        {
            CancellationTokenSource cardWait = new CancellationTokenSource();
            Interlocked.Exchange(ref _cardWait, cardWait)?.Cancel();
            Task.Delay(CardWait, cardWait.Token).ContinueWith(_ => Raise(() => PaymentCompleted?.Invoke(null, new HuginPaymentResult
            {
                IsSuccess = false,
                PayResult = $"Ödeme alınmadı ({amount:0.00} TL): kart okutulmadı, stand-in.",
                Date = DateTime.Now.ToString("dd.MM.yyyy"),
                Time = DateTime.Now.ToString("HH:mm:ss")
            })), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        // A terminal reports on its own thread; a handler's exception goes to ExceptionOccurred.
        private static void Raise(Action raise)
        {
            Task.Run(() =>
            {
                try
                {
                    raise();
                }
                catch (Exception ex)
                {
                    ExceptionOccurred?.Invoke(null, new ExceptionModel { Exception = ex });
                }
            });
        }
        #endregion
    }
}

namespace Manager.ValidatorHandlers
{
    public class ValidatorResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>Cash validator stand-in: connects and never stacks a note.</summary>
    public static class ValidatorHandler
    {
        public static event EventHandler<double> Stacked
        {
            add { }
            remove { }
        }

        public static ValidatorResult Connect() => new ValidatorResult { Success = true, Message = "Para tanıyıcı bağlandı (stand-in)." };

        public static void Disconnect()
        {
        }
    }
}

namespace Manager.PaparaQRHandlers
{
    public class PaparaQRResult
    {
        public bool Success { get; set; }
        public string QR { get; set; }
    }

    /// <summary>QR payment service stand-in: draws a real QR code of the payment, which stays unpaid.</summary>
    public static class PaparaQRHandler
    {
        public static Task<PaparaQRResult> Payment(decimal amount, string paymentId, string description, int group)
        {
            return Task.Run(() =>
            {
                try
                {
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelfUI", "QR");
                    Directory.CreateDirectory(folder);
                    string path = Path.Combine(folder, paymentId + ".png");

                    using (QRCodeGenerator generator = new QRCodeGenerator())
                    using (QRCodeData data = generator.CreateQrCode("paymentId=" + paymentId + ";amount=" + amount.ToString("0.00", CultureInfo.InvariantCulture), QRCodeGenerator.ECCLevel.M))
                    {
                        File.WriteAllBytes(path, new PngByteQRCode(data).GetGraphic(10));
                    }
                    return new PaparaQRResult { Success = true, QR = path };
                }
                catch (Exception)
                {
                    return new PaparaQRResult { Success = false };
                }
            });
        }
    }
}

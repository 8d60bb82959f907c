/*
 * Writes application messages through one NLog logger named SelfUI, as Error when isError is set
 * and as Info otherwise.
 */
using NLog;

namespace SelfUI.Handlers
{
    public static class LogHandler
    {
        private static readonly Logger _logger = LogManager.GetLogger("SelfUI");

        public static void Log(string message, bool isError = false)
        {
            if (isError)
                _logger.Error(message);
            else
                _logger.Info(message);
        }
    }
}

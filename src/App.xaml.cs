/*
 * Starts the kiosk by loading device.json into the shared view model and wiring the cash-validator
 * and payment-terminal events to it. It connects the card terminal in the background when any menu
 * offers POS payment, then shows the main window on the menu page.
 */
using Manager.HuginHandlers;
using Manager.ValidatorHandlers;
using Newtonsoft.Json;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using SelfUI.View;
using SelfUI.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SelfUI
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // device.json's image paths are relative to the exe's folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            MainViewModel viewModel = MainViewModel.Instance;
            // A missing or malformed file throws here, before any handler is wired.
            viewModel.Device = JsonConvert.DeserializeObject<DeviceModel>(File.ReadAllText("device.json"));

            // Handlers are attached before Connect runs, so the Connected event of the first
            // connection is not missed.
            ValidatorHandler.Stacked += viewModel.OnStacked;
            HuginHandler.Connected += viewModel.Connected;
            HuginHandler.EndOfDayCompleted += viewModel.EndOfDayCompleted;
            HuginHandler.PaymentCompleted += viewModel.PaymentHandler;
            HuginHandler.ExceptionOccurred += viewModel.ExceptionHandler;

            // The first connection runs the terminal's end of day (Connected's first branch);
            // payments go on the connections made later.
            if (viewModel.Device.Menus.Any(m => m.Payments.Any(p => p.Type == PAYMENT_TYPES.POS)))
            {
                // Connect runs off the UI thread so the window opens without waiting, and a
                // connection failure is only logged.
                Task.Run(() =>
                {
                    try
                    {
                        HuginHandler.Connect();
                    }
                    catch (Exception ex)
                    {
                        LogHandler.Log($"An error occurred while connecting the pos: {ex.Message}", true);
                    }
                });
            }

            new MainWindow().Show();
            // The page is set after the window is shown, and MainWindow binds to this same
            // instance as its DataContext.
            viewModel.CurrentPage = new MenuPage();
        }
    }
}

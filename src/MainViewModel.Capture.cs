/*
 * Handles the photo booth's capture cycle: turning incoming camera frames or downloaded camera
 * files into saved captures, driving the booth lights, and rendering preview and print images
 * through ImageHandler. Both capture handlers save into the same
 * LocalApplicationData\SelfUI\Captureds folder and append to the shared Captureds collection. Once
 * that collection reaches the count the current menu type needs, a background task builds the
 * preview and re-enables the capture and print controls. GeneratePreview and GeneratePrint both
 * build an ImageProcessRequest from Menu and a copy of Captureds and dispatch on Menu.Type. They
 * differ in IsPreview, in the output path, and in which view-model properties receive the results.
 */
using EOSDigital.API;
using Newtonsoft.Json.Linq;
using SelfUI.Base;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Size = System.Windows.Size;

namespace SelfUI.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        //CAMERA EVENTS
        [LogAspect]
        void Instance_OnSnapshot(System.Drawing.Bitmap frame)
        {
            // A null frame is dropped without logging, and Captureds stays unchanged.
            if (frame != null)
            {
                try
                {
                    string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // The folder is created on demand, so a first run or a deleted folder does not
                    // make the save fail.
                    string captureFolder = Path.Combine(appData, "SelfUI", "Captureds");

                    if (!Directory.Exists(captureFolder))
                        Directory.CreateDirectory(captureFolder);

                    // The timestamp runs from year down to milliseconds, so frames taken in quick
                    // succession still get distinct, chronologically sortable names.
                    string fileName = Path.Combine(
                        captureFolder,
                        $"photo_{DateTime.Now:yyyyMMddHHmmssfff}.jpg");

                    // The sharpen filter changes pixels in place, so it runs on a copy and the
                    // frame passed in by the event source stays untouched. The using block
                    // disposes the copy once the JPEG is written.
                    using (var clone = new Bitmap(frame))
                    {
                        var sharpen = new AForge.Imaging.Filters.GaussianSharpen();
                        sharpen.ApplyInPlace(clone);
                        clone.Save(fileName, ImageFormat.Jpeg);
                    }
                    // The path is added only after the save succeeds. If saving throws, the catch
                    // below runs and the count is not advanced.
                    Captureds.Add(fileName);

                    // Capture counts each menu type needs before a preview can be built. For
                    // example, POSTCARD needs 4, so the fourth saved photo triggers the preview.
                    // Because the test is >=, every later capture triggers it again. A menu type
                    // missing from this table never triggers a preview from here.
                    Dictionary<MENU_TYPES, int> captureTypeCaptureds = new Dictionary<MENU_TYPES, int>
                    {
                        { MENU_TYPES.PHOTOROLL, 3 },
                        { MENU_TYPES.POLACARD, 2 },
                        { MENU_TYPES.MOMO, 3 },
                        { MENU_TYPES.MINECRAFT, 3 },
                        { MENU_TYPES.CINEDATE, 3 },
                        { MENU_TYPES.RETROFILM, 3 },
                        { MENU_TYPES.LOVECARD, 3 },
                        { MENU_TYPES.POSTCARD, 4 },
                        { MENU_TYPES.BOOKMARK, 2 },
                        { MENU_TYPES.MAGAZINE, 1 },
                        { MENU_TYPES.PASSPHOTO, 1 },
                        { MENU_TYPES.OSCAR, 3 },
                        { MENU_TYPES.MAGIC_MOTHER, 3 },
                        { MENU_TYPES.CARIBOU_STYLE, 2 },
                        { MENU_TYPES.PHOTODATE, 3 },
                    };

                    //if all captureds are added, generate preview
                    if (captureTypeCaptureds.TryGetValue(Menu.Type, out var requiredCount) && Captureds.Count >= requiredCount)
                    {
                        // Generate preview on background thread
                        Task.Run(() =>
                        {
                            // PASSPHOTO takes the biometric path and ends with capture disabled
                            // and print hidden. Every other listed type goes through
                            // GeneratePreview and ends with both enabled.
                            if (Menu.Type == MENU_TYPES.PASSPHOTO)
                            {
                                // Unlike GeneratePreview below, this call has no try/catch of its
                                // own. The outer catch of the handler does not cover it either,
                                // because the task runs after the handler has returned.
                                GeneratePreviewBiometric();
                                
                                //biometric for none selection screen
                                CaptureButtonEnable = false;
                                // CaptureButtonEnable, PrintVisiable and LiveViewInfoText are
                                // assigned from the thread-pool thread that Task.Run uses, not
                                // from the thread that raised the event.
                                PrintVisiable = Visibility.Hidden;
                            }
                            else
                            {
                                // A failed preview is logged; capture and print are still offered.
                                try
                                {
                                    // GeneratePreview reads Captureds and Menu at the moment it
                                    // runs, not when the task was queued.
                                    GeneratePreview();
                                }
                                catch (Exception ex)
                                {
                                    // Only the exception message is logged; the stack trace is not
                                    // kept.
                                    LogHandler.Log($"An error occurred in GeneratePreview: {ex.Message}", false);
                                }

                                CaptureButtonEnable = true;
                                PrintVisiable = Visibility.Visible;
                                // This prompt text is shown once the preview step finishes,
                                // whether or not the preview succeeded.
                                LiveViewInfoText = "Seçimlerinizi yapın";
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Re-enabling capture here lets the user try again after a failed save. The
                    // download handler below does not do this in its catch.
                    CaptureButtonEnable = true;
                    LogHandler.Log("Error while handling photo in Instance_OnSnapshot: " + ex.Message, false);
                }
            }
        }

        /// <summary>
        /// Camera-download counterpart of Instance_OnSnapshot. It takes the file from the camera
        /// instead of a bitmap frame, then follows the same counting and preview path.
        /// </summary>
        [LogAspect]
        void MainCamera_DownloadReady(Camera sender, DownloadInfo Info)
        {
            try
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Same folder as the snapshot handler, so both capture sources feed the same
                // Captureds list and folder.
                string captureFolder = Path.Combine(appData, "SelfUI", "Captureds");

                if (!Directory.Exists(captureFolder))
                    Directory.CreateDirectory(captureFolder);


                // The file is written into captureFolder by the camera library. The path on the
                // next line is rebuilt from Info.FileName, so it points at the download only if
                // the file keeps that name.
                sender.DownloadFile(Info, captureFolder);
                string fileName = Path.Combine(captureFolder, Info.FileName);
                // Rotation happens before the path is recorded, so later preview and print steps
                // read the already-rotated file.
                Manager.CameraHandlers.CanonCameraHandler.RotateImageIfNeeded(fileName);
                
                Captureds.Add(fileName);

                // This table duplicates the one in Instance_OnSnapshot. A change to one must be
                // made in the other, or the two capture sources will trigger previews at different
                // counts.
                Dictionary<MENU_TYPES, int> captureTypeCaptureds = new Dictionary<MENU_TYPES, int>
                {
                    { MENU_TYPES.PHOTOROLL, 3 },
                    { MENU_TYPES.POLACARD, 2 },
                    { MENU_TYPES.MOMO, 3 },
                    { MENU_TYPES.MINECRAFT, 3 },
                    { MENU_TYPES.CINEDATE, 3 },
                    { MENU_TYPES.RETROFILM, 3 },
                    { MENU_TYPES.LOVECARD, 3 },
                    { MENU_TYPES.POSTCARD, 4 },
                    { MENU_TYPES.BOOKMARK, 2 },
                    { MENU_TYPES.MAGAZINE, 1 },
                    { MENU_TYPES.PASSPHOTO, 1 },
                    { MENU_TYPES.OSCAR, 3 },
                    { MENU_TYPES.MAGIC_MOTHER, 3 },
                    { MENU_TYPES.CARIBOU_STYLE, 2 },
                    { MENU_TYPES.PHOTODATE, 3 },
                };

                //if all captureds are added, generate preview
                if (captureTypeCaptureds.TryGetValue(Menu.Type, out var requiredCount) && Captureds.Count >= requiredCount)
                {
                    // Generate preview on background thread
                    Task.Run(() =>
                    {
                        // Same branching as in Instance_OnSnapshot: the biometric preview for
                        // PASSPHOTO, the general preview for everything else.
                        if (Menu.Type == MENU_TYPES.PASSPHOTO)
                        {
                            GeneratePreviewBiometric();

                            //biometric for none selection screen
                            CaptureButtonEnable = false;
                            PrintVisiable = Visibility.Hidden;
                        }
                        else
                        {
                            // A failed preview is logged; capture and print are still offered.
                            try
                            {
                                // A failure here is swallowed after logging, so the controls below
                                // are still restored.
                                GeneratePreview();
                            }
                            catch (Exception ex)
                            {
                                LogHandler.Log($"An error occurred in GeneratePreview: {ex.Message}", false);
                            }

                            CaptureButtonEnable = true;
                            PrintVisiable = Visibility.Visible;
                            // Same prompt text as the snapshot path, so the UI looks the same
                            // whichever capture source finished the set.
                            LiveViewInfoText = "Seçimlerinizi yapın";
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Error handling
                LogHandler.Log("Error download photo from MainCamera_DownloadReady: " + ex.Message, false);
            }
        }
        /// <summary>
        /// Called with each new frame-rate value; the text is rebuilt every time.
        /// </summary>
        private void Instance_OnFpsUpdated(double fps)
        {
            // double.ToString uses the current culture, so the decimal separator can be a comma or
            // a point depending on the machine.
            Fps = "FPS: " + fps.ToString();
        }


        //LIGHT EVENTS
        [LogAspect]
        public void OpenLight()
        {
            try
            {
                // This empty list is only a placeholder; each case replaces it. A light type
                // matching neither case sends nothing and logs nothing.
                var lightList = new List<Tuple<int, int>>();
                switch (Device.Light.Type)
                {
                    case LIGHT_TYPES.RASPI:
                        // Raspberry Pi values are sent exactly as configured, in the order front,
                        // top, back, init.
                        lightList = new List<Tuple<int, int>>
                        {
                            new Tuple<int, int>(Device.Light.FrontPin, Device.Light.OpenFrontPwm),
                            new Tuple<int, int>(Device.Light.TopPin, Device.Light.OpenTopPwm),
                            new Tuple<int, int>(Device.Light.BackPin, Device.Light.OpenBackPwm),
                            new Tuple<int, int>(Device.Light.InitPin, Device.Light.OpenInitPwm)
                        };
                        // Send reports failure through its result rather than by throwing;
                        // exceptions it does throw are caught below.
                        var raspiResult = Manager.RaspberryHandlers.RaspberryHandler.Send(lightList);
                        if (!raspiResult.Success)
                            LogHandler.Log(raspiResult.Message ?? "", true);

                        break;
                    case LIGHT_TYPES.ARDUINO:
                        // Arduino values are scaled from a 0–100 setting to 0–255. Multiplying
                        // before dividing keeps integer precision: 50 gives 50*255/100 = 12750/100
                        // = 127, whereas dividing first would give 0.
                        lightList = new List<Tuple<int, int>>
                        {
                            new Tuple<int, int>(Device.Light.FrontPin, Device.Light.OpenFrontPwm * 255/100),
                            new Tuple<int, int>(Device.Light.TopPin, Device.Light.OpenTopPwm * 255/100),
                            new Tuple<int, int>(Device.Light.BackPin, Device.Light.OpenBackPwm * 255/100),
                            new Tuple<int, int>(Device.Light.InitPin, Device.Light.OpenInitPwm * 255/100)
                        };
                        // Same pin order as the Raspberry Pi branch, so a given pin position in
                        // the list means the same light in both.
                        var arduinoResult = Manager.ArduinoHandlers.ArduinoHandler.Send(lightList);
                        if (!arduinoResult.Success)
                            LogHandler.Log(arduinoResult.Message ?? "", false);

                        break;
                }
            }
            catch (Exception ex)
            {
                // Error handling
                LogHandler.Log("Error while opening the light: " + ex.Message, false);
            }
        }
        [LogAspect]
        public void CloseLight()
        {
            // Mirror of OpenLight using the Close* values. Open and close for one light type must
            // stay in step so each pin returns to its closed level.
            try
            {
                var lightList = new List<Tuple<int, int>>();
                switch (Device.Light.Type)
                {
                    case LIGHT_TYPES.RASPI:
                        // Raspberry Pi close values pass through unscaled, like the open values.
                        lightList = new List<Tuple<int, int>>
                        {
                            new Tuple<int, int>(Device.Light.FrontPin, Device.Light.CloseFrontPwm),
                            new Tuple<int, int>(Device.Light.TopPin, Device.Light.CloseTopPwm),
                            new Tuple<int, int>(Device.Light.BackPin, Device.Light.CloseBackPwm),
                            new Tuple<int, int>(Device.Light.InitPin, Device.Light.CloseInitPwm)
                        };
                        var raspiResult = Manager.RaspberryHandlers.RaspberryHandler.Send(lightList);
                        if (!raspiResult.Success)
                            LogHandler.Log(raspiResult.Message ?? "", false);

                        break;
                    case LIGHT_TYPES.ARDUINO:
                        // The same 0–100 to 0–255 integer scaling as OpenLight. For example, 100
                        // gives 255 and 0 gives 0.
                        lightList = new List<Tuple<int, int>>
                        {
                            new Tuple<int, int>(Device.Light.FrontPin, Device.Light.CloseFrontPwm * 255/100),
                            new Tuple<int, int>(Device.Light.TopPin, Device.Light.CloseTopPwm * 255/100),
                            new Tuple<int, int>(Device.Light.BackPin, Device.Light.CloseBackPwm * 255/100),
                            new Tuple<int, int>(Device.Light.InitPin, Device.Light.CloseInitPwm * 255/100)
                        };
                        var arduinoResult = Manager.ArduinoHandlers.ArduinoHandler.Send(lightList);
                        if (!arduinoResult.Success)
                            LogHandler.Log(arduinoResult.Message ?? "", false);

                        break;
                }
            }
            catch (Exception ex)
            {
                // Error handling
                LogHandler.Log("Error while closing the light: " + ex.Message, false);
            }
        }
        /// <summary>
        /// Turns the lights on, holds them for three seconds, then turns them off.
        /// </summary>
        [LogAspect]
        public void FlashLight()
        {
            OpenLight();
            // Wait blocks the calling thread for the whole three seconds. Called from the UI
            // thread, the UI is frozen for that time.
            Task.Delay(3000).Wait();
            // OpenLight and CloseLight each catch their own exceptions, so a failure to open does
            // not stop the close step from running.
            CloseLight();
        }

        //HANDLERS
        [LogAspect]
        public void GeneratePreview()
        {
            // Each lookup takes the first selected pallet or theme and falls back to an empty
            // string when none is selected.
            var selectedForeground = Menu.Pallets.FirstOrDefault(f => f.IsSelected)?.Foreground ?? "";
            var selectedBackground = Menu.Pallets.FirstOrDefault(f => f.IsSelected)?.Background ?? "";
            var selectedPrint = Menu.Themes.FirstOrDefault(f => f.IsSelected)?.Print ?? "";
            var selectedOverlay = Menu.Themes.FirstOrDefault(f => f.IsSelected)?.Preview ?? "";

            // Klasör yolu
            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Creating the Print folder here means it already exists before GeneratePrint runs.
            var printFolder = Path.Combine(localAppDataPath, "SelfUI", "Print");
            if (!Directory.Exists(printFolder))
                Directory.CreateDirectory(printFolder);

            //Process request
            var request = new ImageProcessRequest
            {
                SelectedMenu = Menu,
                Captureds = Captureds.ToList(),
                IsPreview = true
            };

            // A menu type with no case below, including PASSPHOTO, leaves this freshly built
            // response in place. The Success check then decides the outcome.
            var response = new ImageProcessResponse();
            switch (Menu.Type)
            {
                case MENU_TYPES.PHOTOROLL:
                    response = ImageHandler.Photoroll(request);
                    break;
                case MENU_TYPES.POLACARD:
                    response = ImageHandler.Polacard(request);
                    break;
                case MENU_TYPES.MOMO:
                    response = ImageHandler.Momo(request);
                    break;
                case MENU_TYPES.MINECRAFT:
                    response = ImageHandler.Minecraft(request);
                    break;
                case MENU_TYPES.CINEDATE:
                    response = ImageHandler.Cinedate(request);
                    break;
                case MENU_TYPES.RETROFILM:
                    response = ImageHandler.Retrofilm(request);
                    break;
                case MENU_TYPES.LOVECARD:
                    response = ImageHandler.Lovecard(request);
                    break;
                case MENU_TYPES.POSTCARD:
                    response = ImageHandler.Postcard(request);
                    break;
                case MENU_TYPES.BOOKMARK:
                    response = ImageHandler.Bookmark(request);
                    break;
                case MENU_TYPES.MAGAZINE:
                    response = ImageHandler.Magazine(request);
                    break;
                case MENU_TYPES.OSCAR:
                    response = ImageHandler.Oscar(request);
                    break;
                case MENU_TYPES.MAGIC_MOTHER:
                    response = ImageHandler.MagicMother(request);
                    break;
                case MENU_TYPES.CARIBOU_STYLE:
                    response = ImageHandler.CaribouStyle(request);
                    break;
                case MENU_TYPES.PHOTODATE:
                    response = ImageHandler.Photodate(request);
                    break;
            }
            // On success the image goes to two places: a GDI+ copy in PreviewPrintImage and a WPF
            // BitmapImage in Preview.
            if (response.Success)
            {
                // new Bitmap makes a separate copy, so PreviewPrintImage does not share its pixel
                // buffer with response.Image.
                PreviewPrintImage = new System.Drawing.Bitmap(response.Image);

                using (var stream = new MemoryStream())
                {
                    // Saving to PNG and reloading is how the GDI+ bitmap is turned into a WPF
                    // image. Position must go back to 0, or the decoder would start reading at the
                    // end of the stream.
                    response.Image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = stream;
                    // OnLoad reads the whole stream during EndInit, which is why disposing the
                    // stream at the end of the using block is allowed.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    // Freezing makes the image read-only and usable from other threads. This
                    // matters because this method is called from the Task.Run in the capture
                    // handlers.
                    bitmapImage.Freeze(); // UI thread'de yükleme yapıyorsak zorunlu değil ama iyi bir pratik

                    //Preview Updates
                    Preview = bitmapImage;
                }
            }
            else
            {
                // Only Preview is cleared on failure; PreviewPrintImage keeps whatever the
                // previous successful preview left there.
                Preview = null;
            }
        }

        [LogAspect]
        public void GeneratePrint()
        {
            var selectedForeground = Menu.Pallets.FirstOrDefault(f => f.IsSelected)?.Foreground ?? "";
            var selectedBackground = Menu.Pallets.FirstOrDefault(f => f.IsSelected)?.Background ?? "";
            var selectedPrint = Menu.Themes.FirstOrDefault(f => f.IsSelected)?.Print ?? "";


            // Klasör yolu
            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var printFolder = Path.Combine(localAppDataPath, "SelfUI", "Print");
            if (!Directory.Exists(printFolder))
                Directory.CreateDirectory(printFolder);

            // Both paths get fresh GUID names on every call, so repeated prints never overwrite
            // earlier files in the Print folder. Both properties are set before image processing,
            // even if it later fails.
            OrginalPrintImagePath = Path.Combine(printFolder, $"{Guid.NewGuid()}.jpg");
            ShiftedPrintImagePath = Path.Combine(
                printFolder,
                $"{Guid.NewGuid()}.jpg");

            //Process request
            var request = new ImageProcessRequest
            {
                SelectedMenu = Menu,
                Captureds = Captureds.ToList(),
                OutputPath = OrginalPrintImagePath,
                IsPreview = false
            };

            // Short date in the current culture. Only a device named exactly "Melritro" gets the
            // fixed text instead.
            request.Text = DateTime.Now.ToShortDateString();
            // The comparison is exact and case-sensitive.
            if (Device.DeviceName == "Melritro")
                request.Text = "Sevgi Güçtür!";

            // Same dispatch as GeneratePreview, but with IsPreview false and OutputPath set, so
            // the handler receives the path for the final image.
            var response = new ImageProcessResponse();
            switch (Menu.Type)
            {
                case MENU_TYPES.PHOTOROLL:
                    response = ImageHandler.Photoroll(request);
                    break;
                case MENU_TYPES.POLACARD:
                    response = ImageHandler.Polacard(request);
                    break;
                case MENU_TYPES.MOMO:
                    response = ImageHandler.Momo(request);
                    break;
                case MENU_TYPES.MINECRAFT:
                    response = ImageHandler.Minecraft(request);
                    break;
                case MENU_TYPES.CINEDATE:
                    response = ImageHandler.Cinedate(request);
                    break;
                case MENU_TYPES.RETROFILM:
                    response = ImageHandler.Retrofilm(request);
                    break;
                case MENU_TYPES.LOVECARD:
                    response = ImageHandler.Lovecard(request);
                    break;
                case MENU_TYPES.POSTCARD:
                    response = ImageHandler.Postcard(request);
                    break;
                case MENU_TYPES.BOOKMARK:
                    response = ImageHandler.Bookmark(request);
                    break;
                case MENU_TYPES.MAGAZINE:
                    response = ImageHandler.Magazine(request);
                    break;
                case MENU_TYPES.OSCAR:
                    response = ImageHandler.Oscar(request);
                    break;
                case MENU_TYPES.MAGIC_MOTHER:
                    response = ImageHandler.MagicMother(request);
                    break;
                case MENU_TYPES.CARIBOU_STYLE:
                    response = ImageHandler.CaribouStyle(request);
                    break;
                case MENU_TYPES.PHOTODATE:
                    response = ImageHandler.Photodate(request);
                    break;
            }
            // On failure nothing else is updated. PrintQR and OrginalPrintImage keep their earlier
            // values, while the two paths above already hold the new GUID names.
            if (response.Success)
            {
                using (var stream = new MemoryStream())
                {
                    // The QR image goes through the same PNG round trip as the preview and ends up
                    // in PrintQR.
                    response.QR.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = stream;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze(); // UI thread'de yükleme yapıyorsak zorunlu değil ama iyi bir pratik

                    //Preview Updates
                    PrintQR = bitmapImage;
                }

                //Orginal Print Image
                OrginalPrintImage = new System.Drawing.Bitmap(response.Image);

                using (var stream = new MemoryStream())
                {
                    // Same PNG-to-BitmapImage conversion as for the QR, with the stream rewound to
                    // 0 before decoding.
                    response.Image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = stream;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze(); // UI thread'de yükleme yapıyorsak zorunlu değil ama iyi bir pratik
                }
            }
        }
    }
}
